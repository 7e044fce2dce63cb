/*
 * Result of an OAuth login: user id, access token, provider and email.
 */
namespace Common.Core.Services.OAuth
{
    public class OAuthLoginModel
    {
        public string Id { get; set; }

        public string Token { get; set; }

        public OAuthProvider Provider { get; set; }

        public string EMail { get; set; }
    }
}
