// Stand-in for the app's backend REST API: the endpoints the app's repositories call (003 src/Data), in their shapes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static SoltanixApi.Program;

namespace SoltanixApi
{
	public static class Routes
	{
		private class AccountIn { public string Email, Password, Name, OldPassword, NewPassword; }
		private class ProfileIn { public string Firstname, Lastname, Language; }
		private class ExternalIn { public string Id, Token; public OAuthProvider Provider; public string EMail; }
		private class CommentIn { public string Text; public int CompositionId; }
		private class CompIn { public int Id; public string Title, Description; public PrivacyType Privacy, EditPrivacy; public bool AppearInGallery; }
		private class TrackCompIn { public int Id; public string Title, Description, Privacy; public int TemplateId; public List<TrackIn> Tracks; public bool ClipSoundToVideoLength; }
		private class SettingIn { public int Id; public MailType Type; public bool SendMail, SendPush, ShowNotification; }
		private class NotifIn { public int Id; }
		private class ShareIn { public int Id; public List<ShareMode> ShareModes; public string Message; public List<int> UserIds; public List<string> Email, Mobile; public List<long> FbFriends; public string FbShareMode; }
		private class AbuseIn { public int ContentItemId; public string AbuseType, Message; }
		private class ContactIn { public string Name, Email, Reason, Message; }
		private class TtsIn { public int CompositionItemId; public bool IsTemporary; public int Pitch, Rate, SelectedVoice, StartTime; public string Text; public int TrackLength; }

		private const int PageSize = 10;
		private static readonly (int Value, string Text, string Language)[] Voices = { (1, "Anna", "en"), (2, "Tom", "en"), (3, "Lena", "de"), (4, "Max", "de") };
		private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
		{
			["terms.en"] = "<h1>Terms of use</h1><p>Clips you upload stay yours. Upload only what you may share.</p>",
			["terms.de"] = "<h1>Nutzungsbedingungen</h1><p>Hochgeladene Clips bleiben Ihre. Laden Sie nur hoch, was Sie teilen dürfen.</p>",
			["privacy.en"] = "<h1>Privacy</h1><p>We keep your e-mail address, profile and clips, and show clips only as their privacy allows.</p>",
			["privacy.de"] = "<h1>Datenschutz</h1><p>Wir speichern Ihre E-Mail-Adresse, Ihr Profil und Ihre Clips.</p>"
		};

		public static void Map(WebApplication app, Store s)
		{
			// ---- account and authentication ----
			app.MapPost("/Account", async (HttpContext c) =>
			{
				var m = await Body<AccountIn>(c);
				if (m == null || m.Email == null || !m.Email.Contains('@') || string.IsNullOrEmpty(m.Password))
					return Err(c, 400);
				lock (s)
				{
					if (s.ByEmail(m.Email) != null)
						return Err(c, 409, "Email already registered");
					var name = (m.Name ?? "").Trim().Split(' ', 2);
					var u = s.AddUser(m.Email, m.Password, name[0], name.Length > 1 ? name[1] : "");
					s.Record("Mail", new { To = u.Email, Type = MailType.Welcome });
					return Json(new { AccessToken = s.Login(u), NewUser = true });
				}
			});
			app.MapGet("/Account", (HttpContext c) => Auth(c, s, me => Json(s.AccountJson(me, Base(c)))));
			app.MapPost("/UpdateAccountsettings", Send<AccountIn>(s, (c, me, m) =>
			{
				// The old password is asked for only when a new one is set.
				if (!string.IsNullOrEmpty(m.NewPassword) && me.Password != null && m.OldPassword != me.Password)
					return Err(c, 403, "Old password is wrong");
				if (!string.IsNullOrWhiteSpace(m.Email) && !m.Email.Contains('@'))
					return Err(c, 400, "Email is not valid");
				if ((s.ByEmail(m.Email) ?? me) != me)
					return Err(c, 409, "Email already registered");
				me.Email = string.IsNullOrWhiteSpace(m.Email) ? me.Email : m.Email.Trim();
				me.Password = string.IsNullOrEmpty(m.NewPassword) ? me.Password : m.NewPassword;
				me.Changed = DateTime.UtcNow;
				return Json(true);
			}));
			app.MapPost("/Authenticate", async (HttpContext c) =>
			{
				var m = await Body<AccountIn>(c);
				lock (s)
				{
					var u = s.ByEmail(m?.Email);
					return u == null || u.Password == null || u.Password != m.Password ? Err(c, 401) : Json(new { AccessToken = s.Login(u), NewUser = false });
				}
			});
			app.MapGet("/Authenticate", (HttpContext c) =>
			{
				lock (s)
				{
					var u = s.ByEmail(c.Request.Query["email"]);
					if (u == null)
						return Err(c, 404);
					s.Record("Mail", new { To = u.Email, Type = MailType.PasswordReset, Token = Store.NewToken() });
					return Json(true);
				}
			});
			app.MapPost("/AuthenticateExternal", async (HttpContext c) =>
			{
				var m = await Body<ExternalIn>(c);
				lock (s)
				{
					if (m == null || !Verified(s, m))
						return Err(c, 401);
					var u = s.Users.Values.FirstOrDefault(x => x.Memberships.Any(p => p.Provider == m.Provider && p.ProviderUserId == m.Id));
					var isNew = u == null;
					if (isNew)
					{
						u = s.AddUser(s.ByEmail(m.EMail) == null ? m.EMail : null, null, (m.EMail ?? m.Provider.ToString()).Split('@')[0], "");
						u.Memberships.Add(new Membership { Provider = m.Provider, ProviderUserId = m.Id });
					}
					u.Memberships.First(p => p.Provider == m.Provider).AccessToken = m.Token;
					return Json(new { AccessToken = s.Login(u), NewUser = isNew });
				}
			});
			app.MapPut("/AuthenticateExternal", Send<ExternalIn>(s, (c, me, m) =>
			{
				if (string.IsNullOrEmpty(m.Id) || !Verified(s, m))
					return Err(c, 400);
				if (s.Users.Values.Any(x => x != me && x.Memberships.Any(p => p.Provider == m.Provider && p.ProviderUserId == m.Id)))
					return Err(c, 403);
				me.Memberships.RemoveAll(p => p.Provider == m.Provider);
				var ms = new Membership { Provider = m.Provider, ProviderUserId = m.Id, AccessToken = m.Token };
				me.Memberships.Add(ms);
				return Json(Store.MembershipJson(ms));
			}));
			app.MapDelete("/AuthenticateExternal/{provider}", (HttpContext c, string provider) => Auth(c, s, me =>
			{
				if (!Enum.TryParse<OAuthProvider>(provider, true, out var p))
					return Err(c, 404);
				return me.Memberships.RemoveAll(x => x.Provider == p) > 0 ? Json(true) : Err(c, 404);
			}));

			// ---- users, profiles, relations ----
			app.MapPost("/UpdateProfilesettings", Send<ProfileIn>(s, (c, me, m) =>
			{
				me.FirstName = m.Firstname ?? me.FirstName;
				me.LastName = m.Lastname ?? me.LastName;
				me.Language = string.IsNullOrWhiteSpace(m.Language) ? me.Language : m.Language;
				me.Changed = DateTime.UtcNow;
				return Json(s.UserJson(me, me, Base(c)));
			}));
			app.MapGet("/UserProfile/{id:int}", (HttpContext c, int id) => Auth(c, s, me =>
			{
				if (!s.Users.TryGetValue(id, out var u))
					return Err(c, 404);
				var b = Base(c);
				var followers = s.Users.Values.Where(x => x.Following.Contains(id)).Select(x => s.UserJson(x, me, b)).ToList();
				var following = u.Following.Select(x => s.UserJson(s.Users[x], me, b)).ToList();
				return Json(new
				{
					UserProfile = s.UserJson(u, me, b), ActualCompositionCount = s.Visible(me).Count(x => x.OwnerId == id),
					FollowerList = followers, FollowerCount = followers.Count, FollowingList = following, FollowingCount = following.Count,
					CompositionList = new object[0], IsCurrentUser = me.Id == id, CanFollow = me.Id != id
				});
			}));
			app.MapGet("/UserComposition", (HttpContext c) => int.TryParse(c.Request.Query["userId"], out var u) ? UserComps(c, s, u) : Err(c, 400));
			app.MapPost("/UserRelation/{id:int}", (HttpContext c, int id) => Relation(c, s, id, true));
			app.MapDelete("/UserRelation/{id:int}", (HttpContext c, int id) => Relation(c, s, id, false));
			// Facebook friends: the other users who linked Facebook, for a user who linked it too.
			app.MapGet("/FacebookFriends", (HttpContext c) => Auth(c, s, me => Json(s.Users.Values
				.Where(u => u != me && new[] { u, me }.All(x => x.Memberships.Any(p => p.Provider == OAuthProvider.Facebook)))
				.Select(u => s.UserJson(u, me, Base(c))).ToList())));

			// ---- compositions ----
			app.MapGet("/Composition", (HttpContext c) => Auth(c, s, me =>
			{
				var q = c.Request.Query;
				if (int.TryParse(q["id"].FirstOrDefault(), out var id))
					return Detail(c, s, me, id);
				var all = s.Visible(me).Where(x => x.AppearInGallery);
				IEnumerable<CompRec> list;
				switch (q["filtertype"].ToString().ToLowerInvariant())
				{
					case "friends": list = s.Visible(me).Where(x => me.Following.Contains(x.OwnerId)).OrderByDescending(x => x.Created); break;
					case "popular": list = all.OrderByDescending(x => 2 * (x.Likes.Count + x.Comments.Count) + x.Views).ThenByDescending(x => x.Created); break;
					case "toprated": list = all.OrderByDescending(x => x.Likes.Count).ThenByDescending(x => x.Created); break;
					case "mostrecent": list = all.OrderByDescending(x => x.Created); break;
					case "templates": list = s.Comps.Values.Where(x => x.Template && s.CanSee(x, me)).OrderBy(x => x.Id); break;
					default: return Err(c, 400);
				}
				var text = q["query"].ToString().Trim();
				var page = int.TryParse(q["page"], out var p) && p > 1 ? p : 1;
				return Json(list.Where(x => Has(x.Title, text) || Has(x.Description, text)).Skip((page - 1) * PageSize).Take(PageSize).Select(x => s.CompJson(x, me, Base(c))).ToList());
			}));
			app.MapPost("/Composition", Send<CompIn>(s, (c, me, m) =>
			{
				var comp = Own(s, me, m.Id, out var status);
				if (comp == null)
					return Err(c, status);
				comp.Title = m.Title ?? comp.Title;
				comp.Description = m.Description ?? comp.Description;
				comp.Privacy = m.Privacy;
				comp.EditPrivacy = m.EditPrivacy;
				comp.AppearInGallery = m.AppearInGallery;
				comp.Changed = DateTime.UtcNow;
				return Json(s.CompJson(comp, me, Base(c)));
			}));
			app.MapDelete("/Composition/{id:int}", (HttpContext c, int id) => Auth(c, s, me =>
			{
				if (!s.Comps.TryGetValue(id, out var comp))
					return Err(c, 404);
				if (comp.OwnerId != me.Id)
					return Err(c, 403);
				s.Comps.Remove(id);
				s.Notifs.RemoveAll(n => n.CompositionId == id);
				return Results.Ok();
			}));
			app.MapPost("/TrackComposition", Send<TrackCompIn>(s, (c, me, m) =>
			{
				var comp = Own(s, me, m.Id, out var status);
				if (comp == null)
					return Err(c, status);
				comp.Title = m.Title ?? "";
				comp.Description = m.Description ?? "";
				if (Enum.TryParse<PrivacyType>(m.Privacy, true, out var privacy) && Enum.IsDefined(privacy))
					comp.Privacy = privacy;
				comp.TemplateId = s.Comps.TryGetValue(m.TemplateId, out var t) && t.Template ? t.Id : 0;
				comp.ClipSound = m.ClipSoundToVideoLength;
				comp.Tracks = (m.Tracks ?? new List<TrackIn>()).Where(x => x != null).ToList();
				foreach (var e in comp.Tracks.SelectMany(x => x.Elements ??= new List<ElementIn>()))
				{
					e.Id = e.Id != 0 ? e.Id : s.Next("element");
					e.CompositionId = comp.Id;
					e.CreationDate ??= DateTime.UtcNow;
					e.ChangeDate = DateTime.UtcNow;
				}
				comp.Changed = DateTime.UtcNow;
				s.Render(comp);
				return Json(s.CompJson(comp, me, Base(c)));
			}));
			app.MapGet("/TrackComposition", (HttpContext c) => Auth(c, s, me =>
			{
				if (!int.TryParse(c.Request.Query["id"].FirstOrDefault(), out var id) || !s.Comps.TryGetValue(id, out var comp) || !s.CanSee(comp, me))
					return Err(c, 404);
				// Rights 2 (edit or copy) ask for the edit privacy; templates are open to copy.
				if (c.Request.Query["requestedRights"] == "2" && !comp.Template && !s.CanSee(comp, me, true))
					return Err(c, 403);
				return Json(s.TrackJson(comp, me, Base(c)));
			}));

			// ---- likes and comments ----
			app.MapGet("/Like/{id:int}", (HttpContext c, int id) => WithComp(c, s, id, (me, comp) => Json(comp.Likes.Select(u => s.UserJson(s.Users[u], me, Base(c))).ToList())));
			app.MapPost("/Like/{id:int}", (HttpContext c, int id) => WithComp(c, s, id, (me, comp) => { s.Like(comp, me); return Json(LikeJson(c, s, me, comp)); }));
			app.MapDelete("/Like/{id:int}", (HttpContext c, int id) => WithComp(c, s, id, (me, comp) => { comp.Likes.Remove(me.Id); return Json(LikeJson(c, s, me, comp)); }));
			app.MapGet("/Comment/{id:int}", (HttpContext c, int id) => WithComp(c, s, id, (me, comp) => Json(comp.Comments.Select(x => s.CommentJson(x, me, Base(c))).ToList())));
			app.MapPost("/Comment", async (HttpContext c) =>
			{
				var m = await Body<CommentIn>(c);
				if (string.IsNullOrWhiteSpace(m?.Text))
					return Err(c, 400);
				return WithComp(c, s, m.CompositionId, (me, comp) =>
				{
					var x = s.AddComment(comp, me, m.Text.Trim());
					return Json(new { x.Id, CreationDate = x.Created, ChangeDate = x.Created, CommentCount = comp.Comments.Count, Comments = new[] { s.CommentJson(x, me, Base(c)) } });
				});
			});

			// ---- notifications and their settings ----
			app.MapGet("/Notification", (HttpContext c) => Auth(c, s, me =>
			{
				var unread = s.Notifs.Where(n => n.OwnerId == me.Id && !n.Read).OrderByDescending(n => n.Id).ToList();
				if (!int.TryParse(c.Request.Query["maxCount"], out var max))
					return Json(new { Count = unread.Count });
				return Json(new { Count = unread.Count, Notifications = unread.Take(Math.Max(0, max)).Select(n => s.NotifJson(n, me, Base(c))).ToList() });
			}));
			app.MapPut("/Notification/{id:int}", (HttpContext c, int id) => Auth(c, s, me =>
			{
				var n = s.Notifs.FirstOrDefault(x => x.Id == id && x.OwnerId == me.Id);
				if (n == null)
					return Err(c, 404);
				n.Read = true;
				return Json(true);
			}));
			app.MapPut("/Notification", Send<List<NotifIn>>(s, (c, me, m) =>
			{
				var ids = m.Where(x => x != null).Select(x => x.Id).ToHashSet();
				s.Notifs.Where(x => x.OwnerId == me.Id && ids.Contains(x.Id)).ToList().ForEach(x => x.Read = true);
				return Json(true);
			}));
			app.MapGet("/NotificationSetting", (HttpContext c) => Auth(c, s, me => Json(s.SettingsOf(me).Select(Store.SettingJson).ToList())));
			app.MapPost("/NotificationSetting", Send<SettingIn>(s, (c, me, m) =>
			{
				var list = s.SettingsOf(me);
				var x = list.FirstOrDefault(y => m.Id != 0 ? y.Id == m.Id : y.Type == m.Type);
				if (x == null)
				{
					if (!Enum.IsDefined(m.Type) || m.Type == MailType.Unknown)
						return Err(c, 400);
					list.Add(x = new SettingRec { Id = s.Next("setting"), Type = m.Type });
				}
				x.SendMail = m.SendMail;
				x.SendPush = m.SendPush;
				x.ShowNotification = m.ShowNotification;
				x.Changed = DateTime.UtcNow;
				return Json(Store.SettingJson(x));
			}));

			// ---- search, share, abuse, contact, purchase, static content ----
			app.MapGet("/Search", (HttpContext c) => Auth(c, s, me =>
			{
				var term = c.Request.Query["term"].ToString().Trim();
				var tag = term.TrimStart('#').ToLowerInvariant();
				var b = Base(c);
				var users = term.Length == 0 ? new List<UserRec>() : s.Users.Values.Where(u => Has(u.FirstName + " " + u.LastName, term) || Has(u.LastName + " " + u.FirstName, term)).ToList();
				var byText = term.Length == 0 ? new List<CompRec>() : s.Visible(me).Where(x => Has(x.Title, term) || Has(x.Description, term)).OrderByDescending(x => x.Created).ToList();
				var byTag = s.Visible(me).Where(x => Store.TagsOf(x).Contains(tag)).OrderByDescending(x => x.Created).ToList();
				return Json(new
				{
					Users = users.Select(u => s.UserJson(u, me, b)).ToList(),
					ClipsByText = byText.Select(x => s.CompJson(x, me, b)).ToList(),
					ClipsByTag = byTag.Select(x => s.CompJson(x, me, b)).ToList(),
					ClipsCount = byText.Union(byTag).Count(), ClipsByTextCount = byText.Count, CliptByTagCount = byTag.Count, UsersCount = users.Count
				});
			}));
			app.MapPost("/Share", async (HttpContext c) =>
			{
				var m = await Body<ShareIn>(c);
				return m == null ? Err(c, 400) : WithComp(c, s, m.Id, (me, comp) => Share(c, s, me, comp, m));
			});
			app.MapPost("/Abuse", Send<AbuseIn>(s, (c, me, m) =>
			{
				if (!s.Comps.ContainsKey(m.ContentItemId) && !s.Files.ContainsKey(m.ContentItemId))
					return Err(c, 404);
				s.Record("Abuse", new { UserId = me.Id, m.ContentItemId, m.AbuseType, m.Message, Date = DateTime.UtcNow });
				return Json(true);
			}));
			app.MapPost("/Contact", async (HttpContext c) =>
			{
				var m = await Body<ContactIn>(c);
				if (string.IsNullOrWhiteSpace(m?.Message))
					return Err(c, 400);
				lock (s)
					s.Record("Contact", new { UserId = Me(c, s)?.Id, m.Name, m.Email, m.Reason, m.Message, Date = DateTime.UtcNow });
				return Json(true);
			});
			// A store receipt cannot be checked here, so every one is refused and no request makes an account paid.
			app.MapPost("/InAppPurchase", (HttpContext c) => Auth(c, s, me => Err(c, 400)));
			app.MapGet("/StaticContent/{name}", (HttpContext c, string name) =>
				Texts.TryGetValue(name.ToLowerInvariant() + "." + c.Request.Query["lang"].ToString().ToLowerInvariant(), out var html) || Texts.TryGetValue(name.ToLowerInvariant() + ".en", out html) ? Json(html) : Err(c, 404));
			app.MapPut("/StaticContent/{name}", (HttpContext c, string name) => Auth(c, s, me =>
			{
				name = name.ToLowerInvariant();
				if (!Texts.ContainsKey(name + ".en"))
					return Err(c, 404);
				s.Record("Mail", new { To = me.Email, Type = name == "terms" ? MailType.TermsRequest : MailType.PrivacyRequest, Body = Texts.GetValueOrDefault(name + "." + me.Language) ?? Texts[name + ".en"] });
				return Json(true);
			}));

			// ---- media library, files, uploads, speech ----
			app.MapGet("/Mediathek", (HttpContext c) => Auth(c, s, me =>
			{
				var q = c.Request.Query;
				var pool = int.TryParse(q["mediaPoolId"], out var pl) ? (MediaPool)pl : 0;
				var owner = pool == MediaPool.MediaCenter ? 0 : pool == MediaPool.Private ? me.Id : -1;
				var types = q["mediaTypeIds"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries).Select(x => int.TryParse(x, out var t) ? (MediaType)t : (MediaType)(-1)).ToHashSet();
				var text = q["searchString"].ToString().Trim();
				var max = int.TryParse(q["maxLength"], out var l) && l > 0 ? l : 25;
				bool hdOnly = q["hdOnly"].ToString().ToLowerInvariant() == "true", freeOnly = q["freeOnly"].ToString().ToLowerInvariant() == "true";
				var minD = double.TryParse(q["minDuration"], out var a) ? a : 0;
				var maxD = double.TryParse(q["maxDuration"], out var z) ? z : double.MaxValue;
				var items = s.Files.Values.Where(f => f.OwnerId == owner && !f.Temporary && (types.Count == 0 || types.Contains(f.MediaType))
					&& (Has(f.Title, text) || Has(f.Description, text)) && (!hdOnly || f.H >= 720) && (!freeOnly || f.Free)
					&& (f.MediaType == MediaType.Picture || f.Duration >= minD && f.Duration <= maxD))
					.OrderByDescending(f => f.Id).Take(max).Select(f => s.ItemJson(f, me, Base(c))).ToList();
				return Json(new { Data = new { Success = true, DataFound = items.Count > 0, Message = items.Count > 0 ? "" : "No items found", Items = items } });
			}));
			app.MapGet("/File", (HttpContext c) =>
			{
				// The first id names the content item (timeline elements put their ContentItemId there); a composition streams its video.
				FileRec f = null;
				lock (s)
					if (int.TryParse(c.Request.Query["id"].FirstOrDefault(), out var id))
						s.Files.TryGetValue(c.Request.Query["mediaType"].ToString().ToLowerInvariant() != "composition" ? id : s.Comps.TryGetValue(id, out var comp) ? comp.VideoId : 0, out f);
				return f == null ? Err(c, 404) : Results.File(f.Bytes, ContentType(f.Ext), null, true);
			});
			app.MapGet("/player/{id:int}", (HttpContext c, int id) =>
			{
				FileRec f = null;
				lock (s)
					if (s.Comps.TryGetValue(id, out var comp) && comp.Privacy == PrivacyType.Public)
						s.Files.TryGetValue(comp.VideoId, out f);
				return f == null ? Err(c, 404) : Results.File(f.Bytes, ContentType(f.Ext), null, true);
			});
			app.MapGet("/thumbs/{**rest}", () => Results.File(Store.Png, "image/png"));
			app.MapPost("/Upload", async (HttpContext c) =>
			{
				lock (s)
					if (Me(c, s) == null)
						return Err(c, 401);
				var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
				var file = form?.Files["file"];
				if (file == null || !Enum.TryParse<MediaType>(form["mediaType"], true, out var type))
					return Err(c, 400);
				var ms = new MemoryStream();
				await file.CopyToAsync(ms);
				var ext = Path.GetExtension(file.FileName);
				var title = form["mediaTitle"].ToString();
				lock (s)
				{
					var me = Me(c, s);
					var f = s.AddFile(me.Id, type, ext.Length > 0 ? ext : type == MediaType.Picture ? ".jpg" : type == MediaType.Video ? ".mp4" : ".mp3", title.Length > 0 ? title : Path.GetFileNameWithoutExtension(file.FileName), ms.ToArray());
					f.Filter = form["videoFilterType"].ToString();
					if (type == MediaType.Video)
						(f.W, f.H) = (1280, 720);
					return Json(s.ItemJson(f, me, Base(c)));
				}
			});
			app.MapGet("/TextToSpeech", (HttpContext c) => Auth(c, s, me => Json(new
			{
				AllCategories = new[]
				{
					new { Id = 1, Name = "Greetings", Language = "en", Suggestions = new[] { "Hello everybody!", "Happy birthday!" } },
					new { Id = 2, Name = "Grüße", Language = "de", Suggestions = new[] { "Hallo zusammen!", "Alles Gute zum Geburtstag!" } }
				},
				UserLanguage = me.Language,
				Voices = Voices.Select(v => new { v.Text, v.Value, v.Language }).ToList()
			})));
			app.MapPost("/TextToSpeech", Send<TtsIn>(s, (c, me, m) =>
			{
				if (string.IsNullOrWhiteSpace(m.Text) || !Voices.Any(v => v.Value == m.SelectedVoice))
					return Err(c, 400);
				// Plain stand-in for synthesis: 2.5 words a second at rate 100, as silence of that length.
				var words = m.Text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length;
				var duration = Math.Round(Math.Max(1, words / 2.5 * 100 / (m.Rate > 0 ? m.Rate : 100)), 1);
				var f = s.AddFile(me.Id, MediaType.Speech, ".wav", m.Text.Trim(), Store.Silence(duration), duration);
				f.Temporary = m.IsTemporary;
				f.Description = Voices.First(v => v.Value == m.SelectedVoice).Text;
				return Json(new ElementIn
				{
					Id = s.Next("element"), CreationDate = f.Created, ChangeDate = f.Created, ContentItemId = f.Id, CompositionId = m.CompositionItemId, MediaType = MediaType.Speech,
					StartTime = m.StartTime, Duration = duration, Title = f.Title, Description = f.Description, FileExtension = f.Ext, Volume = 100,
					AspectRatio = AspectRatio.Ratio16to9, Scale = 1, IsNewlyAdded = true, MediaPool = MediaPool.Private
				});
			}));
		}

		private static UserRec Me(HttpContext c, Store s)
		{
			return s.ByToken(c.Request.Headers["accessToken"].ToString());
		}

		/// <summary>Runs with the store locked for a caller with a valid accessToken; 401 otherwise.</summary>
		private static IResult Auth(HttpContext c, Store s, Func<UserRec, IResult> then)
		{
			lock (s)
			{
				var me = Me(c, s);
				return me == null ? Err(c, 401) : then(me);
			}
		}

		/// <summary>As Auth, with the JSON body read first; a missing body is 400.</summary>
		private static Func<HttpContext, Task<IResult>> Send<T>(Store s, Func<HttpContext, UserRec, T, IResult> then) where T : class
		{
			return async c =>
			{
				var m = await Body<T>(c);
				return Auth(c, s, me => m == null ? Err(c, 400) : then(c, me, m));
			};
		}

		private static IResult WithComp(HttpContext c, Store s, int id, Func<UserRec, CompRec, IResult> then)
		{
			return Auth(c, s, me => s.Comps.TryGetValue(id, out var comp) && s.CanSee(comp, me) ? then(me, comp) : Err(c, 404));
		}

		private static bool Has(string text, string part)
		{
			return part.Length == 0 || text != null && text.Contains(part, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The provider's token must be one the provider stand-in gave out, for that provider and user id.</summary>
		private static bool Verified(Store s, ExternalIn m)
		{
			return !string.IsNullOrEmpty(m.Token) && s.ProviderTokens.TryGetValue(m.Token, out var a) && a.Provider == m.Provider && a.Id == m.Id;
		}

		private static IResult Detail(HttpContext c, Store s, UserRec me, int id)
		{
			if (!s.Comps.TryGetValue(id, out var comp) || !s.CanSee(comp, me))
				return Err(c, 404);
			if (comp.OwnerId != me.Id)
				comp.Views++;
			return Json(s.CompJson(comp, me, Base(c), true));
		}

		/// <summary>Id 0 makes a new composition of the caller; another id must be the caller's own.</summary>
		private static CompRec Own(Store s, UserRec me, int id, out int status)
		{
			status = id == 0 ? 200 : !s.Comps.TryGetValue(id, out var own) ? 404 : own.OwnerId != me.Id ? 403 : 200;
			if (status != 200)
				return null;
			if (id != 0)
				return s.Comps[id];
			var comp = new CompRec { Id = s.Next("composition"), OwnerId = me.Id };
			return s.Comps[comp.Id] = comp;
		}

		private static IResult UserComps(HttpContext c, Store s, int userId)
		{
			return Auth(c, s, me =>
			{
				var q = c.Request.Query;
				var list = s.Visible(me).Where(x => x.OwnerId == userId).OrderByDescending(x => x.Created).ToList();
				var offset = int.TryParse(q["offset"], out var o) && o > 0 ? o : 0;
				var count = int.TryParse(q["count"], out var n) && n > 0 ? n : int.MaxValue;
				return Json(list.Skip(offset).Take(count).Select(x => s.CompJson(x, me, Base(c))).ToList());
			});
		}

		private static IResult Relation(HttpContext c, Store s, int id, bool follow)
		{
			return Auth(c, s, me =>
			{
				if (!s.Users.TryGetValue(id, out var target))
					return Err(c, 404);
				if (target == me)
					return Err(c, 400);
				if (follow)
					s.Follow(me, target);
				else
					me.Following.Remove(id);
				return Json(true);
			});
		}

		/// <summary>Soltanix: named users become recipients (without names the sharer's followers hear of it); Mail is recorded; Facebook posts the video to the linked provider account.</summary>
		private static IResult Share(HttpContext c, Store s, UserRec me, CompRec comp, ShareIn m)
		{
			var modes = m.ShareModes ?? new List<ShareMode>();
			var named = m.UserIds != null && m.UserIds.Count > 0;
			if (modes.Contains(ShareMode.Facebook))
			{
				var fb = me.Memberships.FirstOrDefault(p => p.Provider == OAuthProvider.Facebook);
				var account = s.Accounts.FirstOrDefault(a => a.Provider == OAuthProvider.Facebook && a.Id == fb?.ProviderUserId);
				if (account == null)
					return Err(c, 400, "No Facebook account linked");
				s.Files.TryGetValue(comp.VideoId, out var video);
				account.Media.Add(new ProviderMedia { Id = (500000 + s.Next("providermedia")).ToString(), Kind = "video", Title = string.IsNullOrEmpty(m.Message) ? comp.Title : m.Message, Bytes = video?.Bytes ?? Store.Png, W = video?.W ?? 640, H = video?.H ?? 480 });
			}
			if (modes.Contains(ShareMode.Soltanix))
				foreach (var id in named ? m.UserIds.Where(s.Users.ContainsKey).ToList() : s.Users.Values.Where(u => u.Following.Contains(me.Id)).Select(u => u.Id).ToList())
				{
					if (named)
						comp.Recipients.Add(id);
					if (s.CanSee(comp, s.Users[id]))
						s.Notify(id, me, MailType.SendShake, comp.Id);
				}
			if (modes.Contains(ShareMode.Mail))
				foreach (var to in m.Email ?? new List<string>())
					s.Record("Mail", new { To = to, Type = MailType.SendShake, From = me.Id, CompositionId = comp.Id, m.Message, Link = Base(c) + "/player/" + comp.Id });
			s.Record("Share", new { UserId = me.Id, CompositionId = comp.Id, Modes = modes, m.UserIds, m.Email, m.Mobile, m.FbFriends, m.FbShareMode, m.Message });
			return Json(true);
		}

		private static object LikeJson(HttpContext c, Store s, UserRec me, CompRec comp)
		{
			var b = Base(c);
			return new { comp.Id, LikeCount = comp.Likes.Count, Likes = comp.Likes.Select(u => s.UserJson(s.Users[u], me, b)).ToList(), User = s.UserJson(me, me, b) };
		}
	}
}
