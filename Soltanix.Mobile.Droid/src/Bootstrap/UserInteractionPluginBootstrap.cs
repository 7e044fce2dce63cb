using Cirrious.CrossCore.Plugins;
using Chance.MvvmCross.Plugins.UserInteraction;

namespace Soltanix.Mobile.Droid.Bootstrap
{
    /// <summary>
    /// MvvmCross picks up this empty class to load the UserInteraction plugin at startup; all behaviour
    /// comes from the base type.
    /// </summary>
    public class UserInteractionPluginBootstrap : MvxPluginBootstrapAction<PluginLoader>
    {
    }
}
