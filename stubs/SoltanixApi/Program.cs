// Stand-in for the app's backend REST API: start-up, path rules, client check, JSON helpers and the optional seed file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace SoltanixApi
{
	public static class Program
	{
		public static readonly JsonSerializerOptions Opts = new JsonSerializerOptions
		{
			PropertyNameCaseInsensitive = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString,
			IncludeFields = true,
			Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			Converters = { new JsonStringEnumConverter() }
		};

		private static readonly string[] Open = { "oauth", "facebook", "instagram", "thumbs", "player" };

		public static void Main(string[] args)
		{
			var builder = WebApplication.CreateBuilder(args);
			builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
			var app = builder.Build();
			var store = new Store();
			var seed = builder.Configuration["seed"];
			if (!string.IsNullOrEmpty(seed))
				Seed(store, seed);

			// Paths: "//" collapses, an optional "/api/v2" prefix and a trailing "/" drop; routes match case-insensitively.
			app.Use(async (c, next) =>
			{
				var p = Regex.Replace(c.Request.Path.Value ?? "/", "/{2,}", "/");
				if (p.Equals("/api/v2", StringComparison.OrdinalIgnoreCase) || p.StartsWith("/api/v2/", StringComparison.OrdinalIgnoreCase))
					p = p.Substring(7);
				p = p.TrimEnd('/');
				c.Request.Path = p.Length == 0 ? "/" : p;
				var first = p.Split('/', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?.ToLowerInvariant();
				// Every API call names its consumer: non-empty clientId and clientSecret as headers or (media URLs) in the query; else 417.
				if (first != null && !Open.Contains(first) && (string.IsNullOrWhiteSpace(Param(c, "clientId")) || string.IsNullOrWhiteSpace(Param(c, "clientSecret"))))
				{
					c.Response.StatusCode = StatusCodes.Status417ExpectationFailed;
					return;
				}
				await next();
			});
			app.UseRouting();
			Routes.Map(app, store);
			Providers.Map(app, store);
			app.Run();
		}

		private static string Param(HttpContext c, string name)
		{
			var h = c.Request.Headers[name].ToString();
			return string.IsNullOrWhiteSpace(h) ? c.Request.Query[name].ToString() : h;
		}

		public static string Base(HttpContext c)
		{
			return c.Request.Scheme + "://" + c.Request.Host + "/api/v2";
		}

		/// <summary>Serialises at once, so the answer is taken while the store is locked.</summary>
		public static IResult Json(object o, int status = 200)
		{
			return Results.Content(JsonSerializer.Serialize(o, Opts), "application/json; charset=utf-8", null, status);
		}

		public static IResult Err(HttpContext c, int status, string reason = null)
		{
			if (reason != null)
				c.Features.Get<IHttpResponseFeature>().ReasonPhrase = reason;
			return Results.StatusCode(status);
		}

		/// <summary>Reads a JSON body; an empty or broken body gives null.</summary>
		public static async Task<T> Body<T>(HttpContext c) where T : class
		{
			var text = await new StreamReader(c.Request.Body).ReadToEndAsync();
			if (string.IsNullOrWhiteSpace(text))
				return null;
			try
			{
				return JsonSerializer.Deserialize<T>(text, Opts);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		private static readonly Dictionary<string, string> Types = new Dictionary<string, string> { [".mp4"] = "video/mp4", [".3gp"] = "video/3gpp", [".mov"] = "video/quicktime", [".mp3"] = "audio/mpeg", [".wav"] = "audio/wav", [".png"] = "image/png", [".jpg"] = "image/jpeg", [".jpeg"] = "image/jpeg" };

		public static string ContentType(string ext)
		{
			return Types.GetValueOrDefault((ext ?? "").ToLowerInvariant(), "application/octet-stream");
		}

		private class SeedFile { public List<SeedUser> Users; public List<SeedComp> Compositions; public List<SeedItem> Library; public List<SeedMedia> ProviderMedia; }
		private class SeedUser { public string Email, Password, FirstName, LastName, Language; public List<string> Follows; }
		private class SeedComp { public string Author, Title, Description; public PrivacyType Privacy = PrivacyType.Public; public bool Template; public int Views; public string Video; public List<string> Likes; public List<SeedComment> Comments; public List<TrackIn> Tracks; }
		private class SeedComment { public string Author, Text; }
		private class SeedItem { public string Title, Description; public MediaType MediaType; public double Duration; public bool Free = true; }
		private class SeedMedia { public OAuthProvider Provider; public string Email, Type, Title, Album; }

		/// <summary>Loads users, library items, compositions (likes, comments, tracks, an optional video file beside the seed) and provider media.</summary>
		private static void Seed(Store s, string path)
		{
			// "dotnet run --project" starts in the project folder; a path relative to the caller's folder ($PWD) works too.
			if (!File.Exists(path) && Environment.GetEnvironmentVariable("PWD") is string pwd && File.Exists(Path.Combine(pwd, path)))
				path = Path.Combine(pwd, path);
			var seed = JsonSerializer.Deserialize<SeedFile>(File.ReadAllText(path), Opts);
			foreach (var x in seed.Users ?? new List<SeedUser>())
				s.AddUser(x.Email, x.Password, x.FirstName, x.LastName).Language = x.Language ?? "en";
			foreach (var x in seed.Users ?? new List<SeedUser>())
				foreach (var f in x.Follows ?? new List<string>())
					s.Follow(s.ByEmail(x.Email), s.ByEmail(f) ?? throw new InvalidDataException("unknown user " + f));
			// The library comes first, so its items are files 1, 2, ... that seeded tracks can name.
			foreach (var x in seed.Library ?? new List<SeedItem>())
			{
				var picture = x.MediaType == MediaType.Picture;
				var f = s.AddFile(0, x.MediaType, picture ? ".png" : ".wav", x.Title, picture ? Store.Png : Store.Silence(x.Duration), x.Duration);
				f.Description = x.Description;
				f.Free = x.Free;
			}
			var comps = seed.Compositions ?? new List<SeedComp>();
			for (int i = 0; i < comps.Count; i++)
			{
				var x = comps[i];
				var owner = s.ByEmail(x.Author) ?? throw new InvalidDataException("unknown user " + x.Author);
				var c = new CompRec { Id = s.Next("composition"), OwnerId = owner.Id, Title = x.Title, Description = x.Description, Privacy = x.Privacy, Template = x.Template, Views = x.Views };
				c.Created = c.Changed = DateTime.UtcNow.AddMinutes(i - comps.Count);
				c.Tracks = x.Tracks ?? new List<TrackIn>();
				if (x.Template)
					c.EditPrivacy = PrivacyType.Public;
				if (!string.IsNullOrEmpty(x.Video))
				{
					var file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), x.Video);
					c.VideoId = s.AddFile(owner.Id, MediaType.Video, Path.GetExtension(file), x.Title, File.ReadAllBytes(file)).Id;
				}
				s.Comps[c.Id] = c;
				foreach (var l in x.Likes ?? new List<string>())
					s.Like(c, s.ByEmail(l));
				foreach (var m in x.Comments ?? new List<SeedComment>())
					s.AddComment(c, s.ByEmail(m.Author), m.Text);
			}
			foreach (var x in seed.ProviderMedia ?? new List<SeedMedia>())
			{
				var video = x.Type == "video";
				s.Account(x.Provider, x.Email).Media.Add(new ProviderMedia { Id = (500000 + s.Next("providermedia")).ToString(), Kind = video ? "video" : "image", Title = x.Title, Album = x.Album, Bytes = video ? Store.Silence(1) : Store.Png });
			}
		}
	}
}
