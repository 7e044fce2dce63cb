/*
 * Runs an implicit OAuth sign-in and sign-out against per-provider endpoints. Login first asks for
 * the account in a dialog shown on the UI thread. It then calls the authorize endpoint without
 * following the redirect and takes the access token from the fragment of the Location header. With
 * that token it calls the "me" endpoint and fills the login model. It returns null when the dialog
 * is cancelled or when the redirect or token is missing. Disconnect posts the token to the revoke
 * endpoint.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Newtonsoft.Json;

namespace Common.Droid.Services.OAuth {
	/// <summary>
	/// Signs in at a provider with the implicit OAuth flow: the provider's sign-in page asks for
	/// the account, the redirect carries the access token, and the provider's "me" call gives the
	/// user id and e-mail. Cancelling the page yields null.
	/// </summary>
	public class OAuthLogin : AbstractOAuthLogin {
		/// <summary>
		/// The providers' sign-in endpoints, {provider}/authorize, /me and /revoke; SOLTANIX_OAUTH_URL
		/// points them elsewhere.
		/// </summary>
		public static string BaseUrl = "https://login.app.example/oauth/";

		public OAuthLogin(ICoreSettings settings)
			: base(settings) {
		}

		private static string ProviderUrl(OAuthProvider provider, string path) {
			// The environment variable wins over BaseUrl. Trimming the trailing slash keeps one
			// separator, so BaseUrl with Microsoft and "me" gives ".../oauth/microsoft/me".
			return (Environment.GetEnvironmentVariable("SOLTANIX_OAUTH_URL") ?? BaseUrl).TrimEnd('/') + "/" + provider.ToString().ToLowerInvariant() + "/" + path;
		}

		public override async Task<OAuthLoginModel> Login(OAuthProvider authenticationProvider) {
			var account = await AskForAccount(authenticationProvider);
			// Cancel yields null, so this also ends sign-in before any request is sent.
			if (string.IsNullOrWhiteSpace(account))
				return null;

			// Each value is escaped so an '@' or '&' in the account cannot split the query string.
			var authorizeUrl = ProviderUrl(authenticationProvider, "authorize") + string.Format("?response_type=token&client_id={0}&redirect_uri={1}&login_hint={2}",
				Uri.EscapeDataString(Settings.GetOAuthClientId(authenticationProvider)),
				Uri.EscapeDataString(Settings.GetOAuthRedirectUrl(authenticationProvider)),
				Uri.EscapeDataString(account.Trim()));

			// With redirects off, the authorize response's Location header can be read instead of
			// followed.
			using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false })) {
				var redirect = (await client.GetAsync(authorizeUrl)).Headers.Location;
				if (redirect == null)
					return null;

				// For "#access_token=a%2Bb&token_type=bearer", this strips '#', splits the pairs
				// and takes the first access_token value unescaped as "a+b".
				var token = redirect.Fragment.TrimStart('#').Split('&')
					.Select(p => p.Split('='))
					.Where(p => p[0] == "access_token")
					.Select(p => Uri.UnescapeDataString(p[1]))
					.FirstOrDefault();
				if (token == null)
					return null;

				// The same client sends the token as a bearer header on the "me" call.
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
				var me = await client.GetStringAsync(ProviderUrl(authenticationProvider, "me"));

				var model = new OAuthLoginModel { Token = token, Provider = authenticationProvider };
				// Only Microsoft is read as LiveMe, with its preferred e-mail; every other
				// provider is parsed as FacebookMe.
				if (authenticationProvider == OAuthProvider.Microsoft) {
					var liveMe = JsonConvert.DeserializeObject<LiveMe>(me);
					model.Id = liveMe.Id;
					model.EMail = liveMe.Emails != null ? liveMe.Emails.Preferred : null;
				}
				else {
					var facebookMe = JsonConvert.DeserializeObject<FacebookMe>(me);
					model.Id = facebookMe.Id;
					model.EMail = facebookMe.Email;
				}
				return model;
			}
		}

		public override async Task<bool> Disconnect(OAuthProvider authenticationProvider, string token) {
			using (var client = new HttpClient()) {
				// A null token is sent as an empty bearer value.
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token ?? string.Empty);
				var response = await client.PostAsync(ProviderUrl(authenticationProvider, "revoke"), new StringContent(string.Empty));
				return response.IsSuccessStatusCode;
			}
		}

		/// <summary>
		/// The provider's sign-in page: the account's e-mail, or null when it is cancelled.
		/// </summary>
		private Task<string> AskForAccount(OAuthProvider authenticationProvider) {
			var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
			var result = new TaskCompletionSource<string>();
			// The dialog is built on the UI thread and cannot be dismissed, so only its two
			// buttons complete the task.
			activity.RunOnUiThread(() => {
				var account = new EditText(activity) { Id = Resource.Id.oauth_account, Hint = "E-mail" };
				new AlertDialog.Builder(activity)
					.SetTitle(authenticationProvider.ToString())
					.SetView(account)
					.SetCancelable(false)
					.SetPositiveButton("Sign in", (s, e) => result.TrySetResult(account.Text))
					.SetNegativeButton("Cancel", (s, e) => result.TrySetResult(null))
					.Show();
			});
			return result.Task;
		}
	}
}
