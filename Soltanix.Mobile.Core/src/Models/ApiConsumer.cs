/*
 * Holds the id, name and app URL of an API consumer as a validatable model.
 */
using Soltanix.Mobile.Core.Models;
namespace Soltanix.Mobile.Core.Models
{
	public class ApiConsumer : BaseModel
	{
		public ApiConsumer()
			: base() { }

		public int Id { get; set; }

		public string Name { get; set; }

		public string AppUrl { get; set; }
	}
}
