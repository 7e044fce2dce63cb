/*
 * Carries an access token and a flag for whether the authenticated user is new.
 */
namespace Soltanix.Mobile.Core.Models
{
	public class AuthenticationModel
	{
		public AuthenticationModel()
		{

		}

        public string AccessToken { get; set; }

        public bool NewUser { get; set; }
	}
}
