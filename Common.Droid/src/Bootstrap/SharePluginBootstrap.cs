/*
 * Bootstraps the MvvmCross Share plugin through its plugin loader type.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Share;

namespace Common.Droid.Bootstrap {
	public class SharePluginBootstrap : MvxPluginBootstrapAction<PluginLoader> {
	}
}
