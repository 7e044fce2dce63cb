/*
 * Base for OAuth login providers that keeps the settings and a pending login result for subclasses
 * to complete; its Login and Disconnect throw until overridden.
 */
using System;
using System.Threading.Tasks;

namespace Common.Core.Services.OAuth
{
    public class AbstractOAuthLogin : IOAuthLogin
    {
        protected readonly ICoreSettings Settings;
        /// <summary>
        /// Completion source a subclass can create when a login starts and complete with the
        /// resulting model.
        /// </summary>
        protected TaskCompletionSource<OAuthLoginModel> LoginResult; 

        public virtual Task<OAuthLoginModel> Login(OAuthProvider authenticationProvider)
        {
            throw new NotImplementedException();
        }

        public virtual Task<bool> Disconnect(OAuthProvider authenticationProvider, string token)
        {
            throw new NotImplementedException();
        }

        public AbstractOAuthLogin(ICoreSettings settings)
        {
            Settings = settings;
        }

        /// <summary>
        /// Nested profile shapes with an id and email fields, available to subclasses.
        /// </summary>
        protected class LiveMe
        {
            public string Id { get; set; }

            public LiveEmails Emails { get; set; }
        }

        protected class FacebookMe
        {
            public string Id { get; set; }

            public string Email { get; set; }
        }

        protected class LiveEmails
        {
            public string Preferred { get; set; }
        }

    }
}
