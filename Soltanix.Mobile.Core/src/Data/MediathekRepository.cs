/*
 * Fetches media listings and file streams from the remote API through the request helpers
 * inherited from AbstractRepository. GetContent builds a query string from the pool, type, filters
 * and a fixed limit, deserializes the JSON wrapper and returns its item collection. GetPhoneMusic
 * picks a duration window from the clip length and a free-only flag from the account type, then
 * hands off to GetContent. GetContentItemStream requests one file by the item's type, id and
 * extension, together with the configured client credentials. Each method returns null when the
 * response status is not successful.
 */
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core.Data
{
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Inner part of a search response; of its members, GetContent reads only Items.
    /// </summary>
    internal class SearchResultApiModel
    {
        public SearchResultApiModel()
        {

        }

        public bool Success { get; set; }

        public bool DataFound { get; set; }

        public string Message { get; set; }

        public ICollection<ContentItem> Items { get; set; }
    }

    /// <summary>
    /// Outer wrapper whose Data property holds the search result, matching the JSON shape that
    /// GetContent deserializes.
    /// </summary>
    internal class SearchResultApiDataModel
    {
        public SearchResultApiDataModel()
        {

        }

        public SearchResultApiModel Data { get; set; }
    }

    public class MediathekRepository : AbstractRepository, IMediathekRepository
    {
        public MediathekRepository(ISettings settings)
            : base(settings) { }

        public async Task<ICollection<ContentItem>> GetContent(MediaPool mediaPool, MediaType mediaType, string searchString = null, bool hdOnly = true, bool freeOnly = false, int minDuration = 1, int maxDuration = 240)
        {
            // Sent as maxLength, so the server is asked for at most 25 items per call.
            const int limit = 25;

            // searchString is escaped into the query, and a null search becomes an empty value.
            var response = await this.GetRequest
                (
                    string.Format
                    (
                        "Mediathek?mediaPoolId={0}&mediaTypeIds={1}&searchString={2}&maxLength={3}&hdOnly={4}&freeOnly={5}&minDuration={6}&maxDuration={7}",
                        (int)mediaPool,
                        (int)mediaType,
                        Uri.EscapeDataString(searchString ?? string.Empty),
                        limit,
                        hdOnly,
                        freeOnly,
                        minDuration,
                        maxDuration
                    )
                );

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var data = Newtonsoft.Json.JsonConvert.DeserializeObject<SearchResultApiDataModel>(content);

                // Items is passed on as deserialized, without copying or filtering.
                return data.Data.Items;
            }
            else
            {
                return null;
            }
        }

        public async Task<ICollection<ContentItem>> GetPhoneMusic(int clipDuration, bool isPremiumAccount = false)
        {
            // A non-premium account is limited to free items.
            var freeOnly = isPremiumAccount == false;

            var minDuration = 1;
            var maxDuration = 10;

            // Clip durations above 9 switch to a 9 to 18 window. For example, 10 gives min 9 and
            // max 18, while 9 keeps the default window of 1 to 10.
            if (clipDuration > 9)
            {
                minDuration = 9;
                maxDuration = 18;
            }

            // The arguments are positional: the fixed search term, hdOnly set to false, then the
            // free-only flag and the duration window chosen above.
            var items = await this.GetContent
                (
                    MediaPool.MediaCenter,
                    MediaType.Music,
                    "shmobile",
                    false,
                    freeOnly,
                    minDuration,
                    maxDuration
                );

            return items;
        }

        public async Task<System.IO.Stream> GetContentItemStream(ContentItem contentItem)
        {
            var url = string.Format(
                "File?clientId={0}&clientSecret={1}&mediaType={2}&id={3}&extension={4}",
                Settings.ApiClientId,
                Settings.ApiClientSecret,
                contentItem.MediaType,
                contentItem.Id,
                contentItem.FileExtension
            );

            var response = await this.GetRequest(url);

            if (response.IsSuccessStatusCode)
            {
                // The body stream goes to the caller, who is responsible for disposing it.
                var stream = await response.Content.ReadAsStreamAsync();
                return stream;
            }
            else
            {
                return null;
            }
        }
    }
}
