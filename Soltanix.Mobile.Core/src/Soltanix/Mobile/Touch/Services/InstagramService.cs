/*
 * Fetches the current account's recent Instagram media and turns it into mediathek items of one
 * requested media type. GetItems(MediaType) first runs CheckLogin, which starts an OAuth connect
 * when the account has no Instagram membership. It then downloads the raw JSON through the private
 * GetItems and maps each entry of its "data" array. The access token comes from the Membership
 * property, which reads the account's first Instagram membership each time it is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Common.Core.Services.OAuth;
using Newtonsoft.Json.Linq;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Touch.Services
{
    public class InstagramService : IInstagramService
    {
        private IAccountService _accountService;
        private IOAuthLogin _oauthLogin;
        private IAuthenticationRepository _authRepository;
        private IComposerService _composerService;

        /// <summary>
        /// All four services are resolved from the Mvx container here, so they must be registered
        /// before an instance is created.
        /// </summary>
        public InstagramService()
        {
            _accountService = Mvx.Resolve<IAccountService>();
            _oauthLogin = Mvx.Resolve<IOAuthLogin>();
            _authRepository = Mvx.Resolve<IAuthenticationRepository>();
            _composerService = Mvx.Resolve<IComposerService>();
        }

        /// <summary>
        /// Only items whose type equals mediaType are returned; any other type in the response
        /// makes the whole call throw, because ToMediaType rejects it.
        /// </summary>
        public async Task<List<IMediathekItem>> GetItems(MediaType mediaType)
        {
            // Runs before the download because the request takes its access token from Membership.
            await CheckLogin();

            var json = await this.GetItems();


            List<IMediathekItem> items = new List<IMediathekItem>();

            // Each element of the top-level "data" array is one media entry.
            IEnumerable<JToken> mediaItems = JObject.Parse(json)["data"].AsEnumerable();
            foreach (JToken item in mediaItems)
            {
                var instagramItem = new InstagramMediathekItem(_composerService);
                instagramItem.IsFolder = false;
                // Every item, picture or video, gets the same fixed duration.
                instagramItem.Duration = 5;
                instagramItem.ExternalId = (string) item["id"];

                // A caption token with no child values leaves Title unset.
                if (item["caption"].HasValues)
                    instagramItem.Title = (string)item["caption"]["text"];

                instagramItem.MediaType = ToMediaType((string)item["type"]);
                instagramItem.ThumbUrl = (string)item["images"]["thumbnail"]["url"];

                // Pictures take their size and media URL from the standard resolution image.
                if(instagramItem.MediaType == MediaType.Picture)
                {
                    instagramItem.ImageWidth = (float)item["images"]["standard_resolution"]["width"];
                    instagramItem.ImageHeight = (float)item["images"]["standard_resolution"]["height"];
                    instagramItem.MediaUrl = (string)item["images"]["standard_resolution"]["url"];
                }
                else if(instagramItem.MediaType == MediaType.Video)
                {
                    instagramItem.ImageWidth = (float)item["videos"]["standard_resolution"]["width"];
                    instagramItem.ImageHeight = (float)item["videos"]["standard_resolution"]["height"];
                    instagramItem.MediaUrl = (string)item["videos"]["standard_resolution"]["url"];
                }

                // Filtering happens after mapping, so every entry is still parsed and type-checked
                // even when it is dropped. For example, requesting Video on a response of two
                // images and one video yields one item.
                if (mediaType == instagramItem.MediaType)
                    items.Add(instagramItem);
            }

            return items;
        }

        private MediaType ToMediaType(string instagramTypeString)
        {
            // Matching is exact and case-sensitive: "image" maps to Picture and "video" to Video.
            switch (instagramTypeString)
            {
                case "image":
                    return MediaType.Picture;
                case "video":
                    return MediaType.Video;
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// Returns the raw response body; the public GetItems parses it.
        /// </summary>
        private async Task<string> GetItems()
        {
            // A new HttpClient is created and disposed on each call.
            using var httpClient = new HttpClient();
            // SOLTANIX_INSTAGRAM_URL may point this at another host.
            httpClient.BaseAddress = new Uri(Environment.GetEnvironmentVariable("SOLTANIX_INSTAGRAM_URL") ?? "https://api.instagram.com/v1/");
            // The access token travels in the query string. The relative path is resolved against
            // BaseAddress, and because the default address ends in a slash, the path is appended
            // rather than replacing its last segment.
            var request = new HttpRequestMessage(HttpMethod.Get, string.Format("users/self/media/recent/?access_token={0}", Membership.AccessToken));

            using var response = await httpClient.SendAsync(request);

            // Any non-success status, not only 401, is raised as UnauthorizedAccessException
            // carrying the reason phrase.
            if (!response.IsSuccessStatusCode)
                throw new UnauthorizedAccessException(response.ReasonPhrase);

            var responseString = await response.Content.ReadAsStringAsync();

            return responseString;
        }

        /// <summary>
        /// Re-evaluated on every access; returns the first Instagram membership on the current
        /// account, or null when there is none.
        /// </summary>
        private OAuthMembership Membership
        {
            get
            {
                var instagramMemberships = _accountService.Account.OAuthMemberships
                    .Where(m => m.Provider == OAuthProvider.Instagram);

                if (instagramMemberships != null && instagramMemberships.Any())
                    return instagramMemberships.First();

                return null;
            }
        }

        /// <summary>
        /// Acts only when no Instagram membership exists. It builds a new membership and lets the
        /// view model connect it against the current account.
        /// </summary>
        private async Task CheckLogin()
        {
            if(Membership == null)
            {
                var membership = new OAuthMembership();
                membership.Provider = OAuthProvider.Instagram;

                var viewModel = new OAuthMembershipViewModel(membership, _accountService.Account, _oauthLogin, _authRepository);
                // Connect is awaited only when the view model reports that it is not connected.
                if(!viewModel.IsConnected)
                    await viewModel.Connect();
            }
        }
    }
}
