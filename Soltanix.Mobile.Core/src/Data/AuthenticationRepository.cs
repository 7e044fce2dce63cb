/*
 * Signs users in and out against an authentication web API, with email and password or an external
 * OAuth login, links and unlinks external providers, and requests a password reset. Each method
 * builds a JSON body or a route argument, passes it to the request helpers inherited from
 * AbstractRepository, and then checks the response status. Authenticate, AuthenticateExternal and
 * Logout throw UnauthorizedAccessException when the request fails. Connect returns null on failure
 * and shows an alert on a 403. Disconnect and PasswordLost only report success as a bool.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Chance.MvvmCross.Plugins.UserInteraction;
using Common.Core.Services.OAuth;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.Data
{
    public class AuthenticationRepository : AbstractRepository, IAuthenticationRepository
    {
        public AuthenticationRepository (ISettings settings) : base(settings)
        {
        }

        public async Task<string> Authenticate (string email, string password)
        {
            var parameters = new Dictionary<string, string> {
                { "Email", email },
                { "Password", password }
            };

            // The dictionary serializes to a flat JSON object with Email and Password keys.
            var serialized = JsonConvert.SerializeObject (parameters);
            var response = await SendRequest ("Authenticate", HttpMethod.Post, serialized);

            if (response.IsSuccessStatusCode) {
                var content = await response.Content.ReadAsStringAsync ();
                var authentication = JsonConvert.DeserializeObject<AuthenticationModel> (content);
                var token = authentication.AccessToken;

                return token;
            } else {
                // An empty reason phrase falls back to the status code's enum name, so a bare 401
                // gives the message "Unauthorized".
                throw new UnauthorizedAccessException (string.IsNullOrEmpty (response.ReasonPhrase) 
                    ? response.StatusCode.ToString () : response.ReasonPhrase);
            }
        }

        public async Task<string> AuthenticateExternal (OAuthLoginModel model)
        {
            var serialized = JsonConvert.SerializeObject (model);
            var response = await SendRequest ("AuthenticateExternal", HttpMethod.Post, serialized);

            if (response.IsSuccessStatusCode) {
                var content = await response.Content.ReadAsStringAsync ();
                var authentication = JsonConvert.DeserializeObject<AuthenticationModel> (content);
                // Double quotes are stripped from the token here, while Authenticate returns its
                // token unchanged.
                var token = authentication.AccessToken.Replace ("\"", string.Empty);

                return token;
            } else {
                throw new UnauthorizedAccessException (response.ReasonPhrase);
            }
        }

        public async Task<OAuthMembership> Connect (OAuthLoginModel model)
        {
            // Enums such as the provider are written as their names rather than numbers, and null
            // properties are left out of the body.
            var settings = new JsonSerializerSettings { 
                Converters = new List<JsonConverter> { new StringEnumConverter () },
                NullValueHandling = NullValueHandling.Ignore
            };

            var serialized = JsonConvert.SerializeObject (model, settings);
            // Same route as AuthenticateExternal but sent as PUT, which links a provider instead
            // of signing in.
            var response = await SendRequest ("AuthenticateExternal", HttpMethod.Put, serialized);

            if (response.IsSuccessStatusCode) {
                var content = await response.Content.ReadAsStringAsync ();
                var membership = JsonConvert.DeserializeObject<OAuthMembership> (content);

                return membership;
            } else {
                if (response.StatusCode == HttpStatusCode.Forbidden) {
                    // Only a 403 gets a user alert naming the provider; any other failure returns
                    // null without notice.
                    Mvx.Resolve<IUserInteraction> ().Alert (
                        string.Format (CoreResources.ConnectExternalForbidden, model.Provider.ToString ()), null, string.Empty, "OK");
                }

                return null;
            }
        }

        public async Task<bool> Disconnect (OAuthProvider provider)
        {
            // The provider is passed as the argument for the {0} placeholder in the route
            // template.
            var response = await DeleteRequest ("AuthenticateExternal/{0}", provider);

            return response.IsSuccessStatusCode;
        }

        public async Task<object> Logout ()
        {
            // Sent as a DELETE with an empty body, and the raw response text is returned as an
            // object.
            var response = await SendRequest ("Authenticate", HttpMethod.Delete, string.Empty);

            if (response.IsSuccessStatusCode) {
                var content = await response.Content.ReadAsStringAsync ();

                return content;
            } else {
                throw new UnauthorizedAccessException (response.ReasonPhrase);
            }
        }

        public async Task<bool> PasswordLost (string email)
        {
            var response = await GetRequest ("Authenticate?email={0}", Uri.EscapeDataString(email));

            // Only the status code is checked; the response body is never read.
            return response.IsSuccessStatusCode;
        }
    }
}
