/*
 * Runs a text search and deserializes the JSON reply into SearchResult. On a non-success status it
 * returns an empty SearchResult instead of null.
 */
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace Soltanix.Mobile.Core.Data
{
    public class SearchRepository : AbstractRepository, ISearchRepository
    {
        public SearchRepository(ISettings settings)
            : base(settings)
        {
        }

        public async Task<SearchResult> Get(string term)
        {
            // Escaping means "a&b" is sent as a%26b and cannot start another query parameter. A
            // null term throws ArgumentNullException.
            var response = await GetRequest(string.Format("Search?term={0}", Uri.EscapeDataString(term)));
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                SearchResult result = JsonConvert.DeserializeObject<SearchResult>(content);               
                return result;
            }
            else
            {
                return new SearchResult();
            }
        }

    }
}
