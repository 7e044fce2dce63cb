/*
 * Fetches and submits in-app purchase records through the shared repository HTTP helpers, using
 * Json.NET to map bodies to InAppPurchase. Every non-success response becomes an
 * UnauthorizedAccessException carrying the reason phrase.
 */
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace Soltanix.Mobile.Core.Data
{
    public class InAppPurchaseRepository : AbstractRepository, IInAppPurchaseRepository
    {
        public InAppPurchaseRepository(ISettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Reads one purchase by id. A success body of JSON null deserializes to null, so callers
        /// can receive null without an exception.
        /// </summary>
        public async Task<InAppPurchase> Get(string id)
        {
            var response = await GetRequest("InAppPurchase/{0}", id);
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                InAppPurchase purchase = JsonConvert.DeserializeObject<InAppPurchase>(content);

                return purchase;
            }
            else
            {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
        }

        /// <summary>
        /// Returns true on success and throws otherwise, so it never returns false and callers must
        /// catch the exception.
        /// </summary>
        public async Task<bool> Post(InAppPurchase purchase)
        {
            string content = JsonConvert.SerializeObject(purchase);
            var response = await SendRequest("InAppPurchase", HttpMethod.Post, content);

            if (response.IsSuccessStatusCode)
            {
                return true;
            }
            else
            {
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
        }
    }
}
