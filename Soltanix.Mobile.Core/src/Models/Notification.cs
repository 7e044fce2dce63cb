/*
 * A persistent notification naming the sending user, a composition id, and its kind as a MailType.
 */
namespace Soltanix.Mobile.Core.Models
{
    using Models;

	public class Notification : PersistentModel
	{
		public Notification()
		{

		}

		public User FromUser { get; set; }

		public int CompositionId { get; set; }

        public Enumerations.MailType NotificationType { get; set; }
	}
}
