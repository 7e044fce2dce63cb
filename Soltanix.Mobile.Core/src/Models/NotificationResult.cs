/*
 * Pairs a count with a list of notifications, without deriving from any model base class.
 */
using System.Collections.Generic;

namespace Soltanix.Mobile.Core.Models
{
	public class NotificationResult
	{
		public NotificationResult()
		{

		}

		public int Count { get; set; }

		public List<Notification> Notifications { get; set; }
	}
}
