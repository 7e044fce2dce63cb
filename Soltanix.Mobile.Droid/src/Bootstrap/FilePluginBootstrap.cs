using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.File;

namespace Soltanix.Mobile.Droid.Bootstrap
{
    /// <summary>
    /// MvvmCross picks up this empty class to load the File plugin at startup; all behaviour
    /// comes from the base type.
    /// </summary>
    public class FilePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
