using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.PictureChooser;

namespace Soltanix.Mobile.Droid.Bootstrap
{
    /// <summary>
    /// MvvmCross picks up this empty class to load the PictureChooser plugin at startup; all behaviour
    /// comes from the base type.
    /// </summary>
    public class PictureChooserPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
