/*
 * Bootstraps the MvvmCross Messenger plugin through its plugin loader type.
 */
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Common.Droid.Bootstrap {
	public class MessengerPluginBootstrap : MvxPluginBootstrapAction<PluginLoader> {
	}
}
