/*
 * Carries one abuse report; this is the body that AbuseRepository.Post serializes to JSON.
 */
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
	public class AbuseApiModel
	{
		public AbuseApiModel ()
		{
		}

		public int ContentItemId { get; set; }

		public string AbuseType { get; set; }

		public string Message { get; set; }
	}
}
