/*
 * An MvvmCross messenger message that tells subscribers, by name, which property changed, along
 * with the sender.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core.Services
{
	public class BackgroundNotificationMessage : MvxMessage
	{
		public BackgroundNotificationMessage (object sender, string propertyName) : base (sender)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; set; }
	}
}
