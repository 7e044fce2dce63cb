// Stand-in for the app's backend's outside services: OAuth sign-in providers and the Facebook and Instagram media calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static SoltanixApi.Program;

namespace SoltanixApi
{
	public static class Providers
	{
		public static void Map(WebApplication app, Store s)
		{
			// OAuth: authorize signs in the provider account named by login_hint (no form here) and redirects with a token.
			app.MapGet("/oauth/{provider}/authorize", (HttpContext c, string provider) =>
			{
				var q = c.Request.Query;
				string clientId = q["client_id"], redirect = q["redirect_uri"], email = q["login_hint"];
				if (!Enum.TryParse<OAuthProvider>(provider, true, out var p))
					return Err(c, 404);
				// Only presence is checked here, so any non-empty client_id and any redirect_uri
				// pass, whereas a real OAuth 2.0 provider rejects an unregistered client or
				// redirect.
				if (string.IsNullOrWhiteSpace(clientId) || string.IsNullOrWhiteSpace(redirect) || string.IsNullOrWhiteSpace(email) || !email.Contains('@'))
					return Json(new { error = "invalid_request" }, 400);
				lock (s)
				{
					var account = s.Account(p, email.Trim());
					// The fragment carries only access_token; the OAuth 2.0 implicit grant also
					// returns token_type and echoes state, which this stub ignores.
					return Results.Redirect(redirect + "#access_token=" + Issue(s, account));
				}
			});
			app.MapGet("/oauth/{provider}/me", (HttpContext c, string provider) =>
			{
				lock (s)
				{
					var a = Enum.TryParse<OAuthProvider>(provider, true, out var p) ? Holder(c, s, p) : null;
					if (a == null)
						return Json(new { error = "invalid_token" }, 401);
					return p == OAuthProvider.Microsoft ? Json(new { id = a.Id, emails = new { preferred = a.Email } }) : Json(new { id = a.Id, email = a.Email });
				}
			});
			app.MapPost("/oauth/{provider}/revoke", (HttpContext c, string provider) =>
			{
				lock (s)
				{
					var token = Token(c);
					return s.ProviderTokens.Remove(token ?? "") ? Json(true) : Json(new { error = "invalid_token" }, 400);
				}
			});

			// Facebook media (graph-like): albums, an album's photos ("me" for all), videos.
			app.MapGet("/facebook/me/albums", (HttpContext c) => Facebook(c, s, a => new
			{
				data = a.Media.Where(m => m.Kind == "image" && m.Album != null).GroupBy(m => m.Album)
					.Select(g => new { id = AlbumId(a, g.Key), name = g.Key, count = g.Count(), cover_photo = new { id = g.First().Id } }).ToList()
			}));
			app.MapGet("/facebook/{album}/photos", (HttpContext c, string album) => Facebook(c, s, a =>
			{
				var limit = int.TryParse(c.Request.Query["limit"], out var l) && l > 0 ? l : int.MaxValue;
				return new { data = a.Media.Where(m => m.Kind == "image" && (album == "me" || m.Album != null && AlbumId(a, m.Album) == album)).Take(limit).Select(m => MediaJson(c, m)).ToList() };
			}));
			app.MapGet("/facebook/me/videos", (HttpContext c) => Facebook(c, s, a => new { data = a.Media.Where(m => m.Kind == "video").Select(m => MediaJson(c, m)).ToList() }));
			app.MapGet("/facebook/media/{id}", (HttpContext c, string id) => Media(c, s, OAuthProvider.Facebook, id));
			app.MapGet("/instagram/media/{id}", (HttpContext c, string id) => Media(c, s, OAuthProvider.Instagram, id));

			// Instagram: the owner's recent media, in the shape InstagramService reads.
			app.MapGet("/instagram/v1/users/self/media/recent", (HttpContext c) =>
			{
				lock (s)
				{
					var a = Holder(c, s, OAuthProvider.Instagram);
					if (a == null)
						return Json(new { meta = new { code = 400, error_type = "OAuthAccessTokenException", error_message = "The access_token provided is invalid." } }, 400);
					var root = c.Request.Scheme + "://" + c.Request.Host;
					return Json(new
					{
						data = a.Media.OrderByDescending(m => m.Created).Select(m => new Dictionary<string, object>
						{
							["id"] = m.Id, ["type"] = m.Kind, ["created_time"] = new DateTimeOffset(m.Created).ToUnixTimeSeconds().ToString(),
							["caption"] = string.IsNullOrEmpty(m.Title) ? null : new { text = m.Title },
							["images"] = new
							{
								thumbnail = new { url = root + "/thumbs/instagram" + m.Id, width = 150, height = 150 },
								standard_resolution = new { url = root + "/instagram/media/" + m.Id, width = m.W, height = m.H }
							},
							["videos"] = m.Kind == "video" ? new { standard_resolution = new { url = root + "/instagram/media/" + m.Id, width = m.W, height = m.H } } : null
						}).ToList()
					});
				}
			});
		}

		private static string Issue(Store s, ProviderAccount a)
		{
			var token = Store.NewToken();
			s.ProviderTokens[token] = a;
			return token;
		}

		private static string Token(HttpContext c)
		{
			var auth = c.Request.Headers["Authorization"].ToString();
			return auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth.Substring(7).Trim() : c.Request.Query["access_token"].ToString();
		}

		private static ProviderAccount Holder(HttpContext c, Store s, OAuthProvider p)
		{
			return s.ProviderTokens.TryGetValue(Token(c) ?? "", out var a) && a.Provider == p ? a : null;
		}

		private static IResult Facebook(HttpContext c, Store s, Func<ProviderAccount, object> answer)
		{
			lock (s)
			{
				var a = Holder(c, s, OAuthProvider.Facebook);
				return a == null ? Json(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, 400) : Json(answer(a));
			}
		}

		private static string AlbumId(ProviderAccount a, string album)
		{
			return a.Id + "_" + (a.Media.Where(m => m.Album != null).Select(m => m.Album).Distinct().ToList().IndexOf(album) + 1);
		}

		private static object MediaJson(HttpContext c, ProviderMedia m)
		{
			var root = c.Request.Scheme + "://" + c.Request.Host;
			return new
			{
				id = m.Id, name = m.Title, description = m.Title, picture = root + "/thumbs/facebook" + m.Id, source = root + "/facebook/media/" + m.Id,
				width = m.W, height = m.H, created_time = m.Created
			};
		}

		private static IResult Media(HttpContext c, Store s, OAuthProvider p, string id)
		{
			lock (s)
			{
				var m = s.Accounts.Where(a => a.Provider == p).SelectMany(a => a.Media).FirstOrDefault(x => x.Id == id);
				return m == null ? Results.NotFound() : Results.File(m.Bytes, m.Kind == "image" ? "image/png" : "video/mp4", null, true);
			}
		}
	}
}
