/*
 * Calls the backend's "Like/{id}" endpoint to read, add and remove likes. Each method sends its
 * request through the base class helpers. On a success status, each method reads the body and
 * deserializes it with Json.NET. Any other status throws UnauthorizedAccessException with the
 * reason phrase. After a successful add, a PushTrustActionMessage is also published to MvvmCross
 * messenger subscribers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;

using Newtonsoft.Json;

using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.Data
{
    public class LikeRepository : AbstractRepository, ILikeRepository
    {
        public LikeRepository(
            ISettings settings) : base(settings)
        {
        }

        /// <summary>
        /// The id fills the route placeholder, and the body is expected to be a JSON array of
        /// users.
        /// </summary>
        public async Task<List<User>> Get(int id)
        {
            var response = await this.GetRequest("Like/{0}", id);

            if (response.IsSuccessStatusCode)
            {
                var rawResponse = await response.Content.ReadAsStringAsync();

                var result = JsonConvert.DeserializeObject<List<User>>(rawResponse);

                return result;
            }
            else
            {
                // Every non-success status lands here, not only 401, so callers see server and
                // not-found errors as this exception too.
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
        }
        public async Task<Like> Delete(Composition composition)
        {
            // An empty body is sent, and the composition's Id alone identifies the like.
            var response = await this.SendRequest("Like/{0}", HttpMethod.Delete, string.Empty, composition.Id);

            if (response.IsSuccessStatusCode)
            {
                var rawResponse = await response.Content.ReadAsStringAsync();

                var result = JsonConvert.DeserializeObject<Like>(rawResponse);

                return result;
            }
            else
            {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
        }
        public async Task<Like> Post(Composition composition)
        {
            var response = await this.SendRequest("Like/{0}", HttpMethod.Post, string.Empty, composition.Id);

            if (response.IsSuccessStatusCode)
            {
                var rawResponse = await response.Content.ReadAsStringAsync();

                // The messenger is resolved from the Mvx container on each call rather than held
                // in a field.
                var messenger = Mvx.Resolve<IMvxMessenger>();

                // The message is published before deserialization, so subscribers are notified
                // even if parsing the body then throws.
                messenger.Publish(new PushTrustActionMessage(this));

                var result = JsonConvert.DeserializeObject<Like>(rawResponse);

                return result;
            }
            else
            {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
        }
    }
}
