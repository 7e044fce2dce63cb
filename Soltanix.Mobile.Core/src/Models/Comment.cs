/*
 * A persistent comment linking a user, a composition and text, with an optional ParentId.
 */
namespace Soltanix.Mobile.Core.Models
{
	public class Comment : PersistentModel
	{
		public Comment()
		{

		}

		public int? ParentId { get; set; }

		public User User { get; set; }

		public Composition Composition { get; set; }

		public string Text { get; set; }
	}
}
