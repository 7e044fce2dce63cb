/*
 * A persistent per-MailType setting whose three flags choose mail, push and shown notifications
 * separately.
 */
using System;

namespace Soltanix.Mobile.Core.Models
{
	public class NotificationSetting : PersistentModel
	{
		public NotificationSetting()
		{

		}

		public Enumerations.MailType Type { get; set; }

		public bool SendMail { get; set; }

		public bool SendPush { get; set; }

		public bool ShowNotification { get; set; }
	}

}
