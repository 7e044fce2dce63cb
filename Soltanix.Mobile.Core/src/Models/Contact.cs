/*
 * Plain data model holding a contact message's name, email, reason and message text.
 */
namespace Soltanix.Mobile.Core.Models
{
    public class Contact : BaseModel
	{
		public Contact()
		{
		}

		public string Name { get; set; }
		public string Email { get; set; }
		public string Reason { get; set; }
		public string Message { get; set; }
	}
}
