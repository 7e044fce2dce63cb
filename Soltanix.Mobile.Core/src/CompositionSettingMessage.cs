/*
 * Defines a messenger message that carries only its sender and no data of its own.
 */
namespace Soltanix.Mobile.Core
{
	using Cirrious.MvvmCross.Plugins.Messenger;
	using Models;
	using Enumerations;

	public class CompositionSettingMessage
		: MvxMessage
	{
		public CompositionSettingMessage(object sender)
			: base(sender) { }
	}
}
