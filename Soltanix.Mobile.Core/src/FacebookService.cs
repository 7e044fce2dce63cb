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

namespace Soltanix.Mobile.Core
{
	/// <summary>
	/// Loads the signed-in user's Facebook videos, albums and album pictures through the Graph API
	/// (SOLTANIX_FACEBOOK_URL may point it at another host) and maps them to library items.
	/// </summary>
	public class FacebookService : IFacebookService
	{
		private readonly IAccountService _accountService;
		private readonly IOAuthLogin _oauthLogin;
		private readonly IAuthenticationRepository _authRepository;
		private readonly IComposerService _composerService;

		public FacebookService ()
		{
			_accountService = Mvx.Resolve<IAccountService> ();
			_oauthLogin = Mvx.Resolve<IOAuthLogin> ();
			_authRepository = Mvx.Resolve<IAuthenticationRepository> ();
			_composerService = Mvx.Resolve<IComposerService> ();
		}

		public async Task<List<IMediathekItem>> GetVideos ()
		{
			return (await GetData ("me/videos")).Select (v => Item (v, MediaType.Video, null)).ToList ();
		}

		/// <summary>
		/// An album is a folder; its Duration holds the number of its pictures.
		/// </summary>
		public async Task<List<IMediathekItem>> GetAlbums ()
		{
			return (await GetData ("me/albums")).Select (a => (IMediathekItem)new FacebookMediathekItem (_composerService) {
				ExternalId = (string)a ["id"],
				Title = (string)a ["name"],
				Duration = (double)a ["count"],
				MediaType = MediaType.Picture,
				IsFolder = true
			}).ToList ();
		}

		public async Task<List<IMediathekItem>> GetAlbumImages (IMediathekItem album, int count)
		{
			return (await GetData (album.ExternalId + "/photos?limit=" + count)).Select (p => Item (p, MediaType.Picture, album)).ToList ();
		}

		/// <summary>
		/// Like Instagram items, every item gets a duration of 5.
		/// </summary>
		private IMediathekItem Item (JToken media, MediaType mediaType, IMediathekItem album)
		{
			return new FacebookMediathekItem (_composerService) {
				ExternalId = (string)media ["id"],
				Title = (string)media ["name"],
				ThumbUrl = (string)media ["picture"],
				MediaUrl = (string)media ["source"],
				ImageWidth = (float)media ["width"],
				ImageHeight = (float)media ["height"],
				Duration = 5,
				MediaType = mediaType,
				ParentFolderItem = album
			};
		}

		/// <summary>
		/// Connects Facebook first when the account has no link to it; a failing status is raised
		/// as UnauthorizedAccessException.
		/// </summary>
		private async Task<IEnumerable<JToken>> GetData (string path)
		{
			var membership = _accountService.Account.OAuthMemberships.FirstOrDefault (m => m.Provider == OAuthProvider.Facebook);
			if (membership == null) {
				var viewModel = new OAuthMembershipViewModel (new OAuthMembership { Provider = OAuthProvider.Facebook }, _accountService.Account, _oauthLogin, _authRepository);
				await viewModel.Connect ();
				membership = _accountService.Account.OAuthMemberships.FirstOrDefault (m => m.Provider == OAuthProvider.Facebook);
			}

			var httpClient = new HttpClient { BaseAddress = new Uri (Environment.GetEnvironmentVariable ("SOLTANIX_FACEBOOK_URL") ?? "https://graph.facebook.com/") };
			var response = await httpClient.GetAsync (path + (path.Contains ("?") ? "&" : "?") + "access_token=" + (membership == null ? null : membership.AccessToken));
			if (!response.IsSuccessStatusCode)
				throw new UnauthorizedAccessException (response.ReasonPhrase);

			return JObject.Parse (await response.Content.ReadAsStringAsync ()) ["data"];
		}
	}
}
