/*
 * Links an account to an external OAuth provider: the provider, the user's id there and an access
 * token.
 */
using Common.Core.Services.OAuth;

namespace Soltanix.Mobile.Core.Models
{
    public class OAuthMembership : BaseModel
    {
        public OAuthMembership()
        {

        }

        public string AccessToken { get; set; }

        public OAuthProvider Provider { get; set; }

        public string ProviderUserId { get; set; }
    }
}
