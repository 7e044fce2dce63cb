using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Share;

namespace Soltanix.Mobile.Droid.Bootstrap
{
    /// <summary>
    /// MvvmCross picks up this empty class to load the Share plugin at startup; all behaviour
    /// comes from the base type.
    /// </summary>
    public class SharePluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
