// Stands in for an Android device: runs the app on the Android stand-in and shows its screen as text, driven by commands on stdin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Support.V4.View;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Webkit;
using Android.Widget;

namespace Android.Device
{
	/// <summary>
	/// Usage: Device [--tablet] [--data DIR] [--clear] [--app-dir DIR] [--app ASSEMBLY] [--pictures DIR] [--settle MS] [--log]
	/// Commands (one a line): screen, tap ID, type ID TEXT (a trailing \n presses Enter), check ID [N], seek ID N, item ID N, tab TAG,
	/// back, dialog BUTTON, push JSON, scroll ID, refresh ID, link ID TEXT, pick [EMAIL|FILE], quit.
	/// </summary>
	public static class Program
	{
		static int _settle = 300;
		static int _toasts, _intents, _broadcasts, _errors;
		static Assembly _app;

		public static int Main(string[] args)
		{
			string data = null, appDir = AppContext.BaseDirectory, appName = null;
			bool clear = false;
			for (int i = 0; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--tablet": ActivityHost.Tablet = true; break;
					case "--data": data = args[++i]; break;
					case "--clear": clear = true; break;
					case "--app-dir": appDir = args[++i]; break;
					case "--app": appName = args[++i]; break;
					case "--pictures": _pictureFolder = args[++i]; break;
					case "--settle": _settle = int.Parse(args[++i]); break;
					case "--log": Android.Util.Log.Writer = Console.Error; break;
					default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
				}
			}

			_app = FindApp(appName);
			var resource = ActivityHost.SafeTypes(_app).Where(t => t.Name == "Resource" && t.GetNestedType("Layout") != null).OrderBy(t => t.Namespace.Length).FirstOrDefault();
			ActivityHost.ManifestPath = Path.Combine(appDir, "Properties", "AndroidManifest.xml");
			ActivityHost.AssetsPath = Path.Combine(appDir, "Assets");
			ActivityHost.DataDir = data ?? Path.Combine(Path.GetTempPath(), "android-device", ActivityHost.PackageName);
			if (clear && Directory.Exists(ActivityHost.DataDir)) Directory.Delete(ActivityHost.DataDir, true);
			Directory.CreateDirectory(ActivityHost.DataDir);
			Environment.SetEnvironmentVariable("HOME", ActivityHost.Application.FilesDir.AbsolutePath);
			ActivityHost.RegisterApp(resource, Path.Combine(appDir, "Resources"));
			ActivityHost.AttachMainThread();

			ActivityHost.LaunchMain(_app);
			ActivityHost.Pump(_settle);
			Print();

			var echo = Console.IsInputRedirected;
			while (true)
			{
				var read = Task.Run(() => Console.In.ReadLine());
				while (!read.IsCompleted) ActivityHost.Pump(20);
				var line = read.Result;
				if (line == null) break;
				line = line.Trim();
				if (line.Length == 0) continue;
				if (echo) Console.WriteLine("> " + line);
				if (line == "quit") break;
				try { Run(line); }
				catch (Exception e) { Console.WriteLine("! " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message); }
				ActivityHost.Pump(_settle);
				if (ActivityHost.Top == null)
				{
					Console.WriteLine("(the app's last screen closed; starting the app again)");
					ActivityHost.LaunchMain(_app);
					ActivityHost.Pump(_settle);
				}
				Print();
			}
			Console.Out.Flush();
			Environment.Exit(0);
			return 0;
		}

		static Assembly FindApp(string name)
		{
			if (name != null) return Assembly.Load(name);
			var skip = new[] { "System.", "Microsoft.", "Mono.Android", "Newtonsoft", "FluentValidation", "Cirrious", "Device", "xunit" };
			foreach (var file in Directory.GetFiles(AppContext.BaseDirectory, "*.dll").OrderBy(f => f))
			{
				var n = Path.GetFileNameWithoutExtension(file);
				if (skip.Any(s => n.StartsWith(s))) continue;
				try
				{
					var a = Assembly.LoadFrom(file);
					if (ActivityHost.SafeTypes(a).Any(t => t.GetCustomAttributes<ActivityAttribute>().Any(x => x.MainLauncher))) return a;
				}
				catch (BadImageFormatException) { }
			}
			throw new InvalidOperationException("No app with a MainLauncher activity next to the device");
		}

		static void Run(string line)
		{
			var parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
			var cmd = parts[0];
			var arg = parts.Length > 1 ? parts[1] : null;
			var rest = parts.Length > 2 ? parts[2] : null;
			switch (cmd)
			{
				case "screen": break;
				case "back": ActivityHost.Back(); break;
				case "tap": Find(arg).PerformClick(); break;
				case "type":
					{
						var v = Find(arg) as TextView ?? throw new InvalidOperationException(arg + " is not a text view");
						var text = rest ?? "";
						bool enter = text.EndsWith("\\n");
						v.Text = enter ? text.Substring(0, text.Length - 2) : text;
						if (enter) v.DispatchKey(Keycode.Enter);
						break;
					}
				case "check": (Find(arg, rest == null ? 0 : int.Parse(rest)) as ICheckable ?? throw new InvalidOperationException(arg + " cannot be checked")).Toggle(); break;
				case "seek": (Find(arg) as SeekBar ?? throw new InvalidOperationException(arg + " is not a seek bar")).Progress = int.Parse(rest); break;
				case "link":
					{
						// Taps the link (a clickable span) whose text is REST inside the text view ID.
						var v = Find(arg) as TextView ?? throw new InvalidOperationException(arg + " is not a text view");
						var text = v.TextFormatted as Android.Text.SpannableString ?? throw new InvalidOperationException(arg + " has no links");
						var span = text.Spans.FirstOrDefault(x => x.Item1 is Android.Text.Style.ClickableSpan && text.ToString().Substring(x.Item2, x.Item3 - x.Item2) == rest)
							?? throw new InvalidOperationException("No link " + rest);
						((Android.Text.Style.ClickableSpan)span.Item1).OnClick(v);
						break;
					}
				case "item":
					{
						var v = Find(arg);
						int n = int.Parse(rest);
						if (v is AdapterView list) list.PerformItemClick(list.GetItemView(n), n, n);
						else if (v is ViewPager pager) pager.CurrentItem = n;
						else if (v is ViewGroup group && group.GetChildAt(n) != null) group.GetChildAt(n).PerformClick();
						else throw new InvalidOperationException(arg + " has no item " + n);
						break;
					}
				case "tab":
					{
						var host = All(ActivityHost.Top.Decor).OfType<TabHost>().FirstOrDefault(h => h.Tabs.Any(t => t.Tag == arg)) ?? throw new InvalidOperationException("No tab " + arg);
						host.SetCurrentTabByTag(arg);
						break;
					}
				case "dialog": Dialog(line.Substring(6).Trim()); break;
				case "push": Gcm.GcmClient.DeliverMessage(line.Substring(4).Trim()); break;
				case "pick": Pick(line.Substring(4).Trim()); break;
				case "scroll": (Find(arg) as AbsListView ?? throw new InvalidOperationException(arg + " is not a list")).Scroll(); break;
				case "refresh": (Find(arg) as SwipeRefreshLayout ?? throw new InvalidOperationException(arg + " is not a refresh layout")).PullToRefresh(); break;
				default: throw new InvalidOperationException("commands: screen, tap ID, type ID TEXT, check ID [N], seek ID N, item ID N, tab TAG, back, dialog BUTTON, push JSON, scroll ID, refresh ID, link ID TEXT, pick [EMAIL|FILE], quit");
			}
		}

		static string _pictureFolder;
		static int _pictures;

		/// <summary>Answers the open picker as the picking app would: a contact pick with a contact of that e-mail, a picture
		/// pick with that file or else the next picture of the --pictures folder.</summary>
		static void Pick(string value)
		{
			var intent = ActivityHost.Waiting ?? throw new InvalidOperationException("No picker is open");
			Android.Net.Uri picked;
			if (intent.Action == Android.Content.Intent.ActionPick)
			{
				Android.Content.ContentResolver.Contacts.Add(value);
				picked = Android.Net.Uri.Parse(Android.Provider.ContactsContract.Contacts.ContentUri + "/" + (Android.Content.ContentResolver.Contacts.Count - 1));
			}
			else
			{
				var files = _pictureFolder != null && Directory.Exists(_pictureFolder) ? Directory.GetFiles(_pictureFolder).OrderBy(f => f).ToArray() : new string[0];
				var file = value.Length > 0 ? value : files.Length > 0 ? files[_pictures++ % files.Length] : throw new InvalidOperationException("No picture: name a file or start with --pictures DIR");
				picked = Android.Net.Uri.FromFile(new Java.IO.File(Path.GetFullPath(file)));
			}
			ActivityHost.DeliverResult(intent, Result.Ok, new Android.Content.Intent().SetData(picked));
		}

		static void Dialog(string button)
		{
			var d = ActivityHost.Dialogs.LastOrDefault() as AlertDialog ?? throw new InvalidOperationException("No dialog open");
			var names = new Dictionary<string, int> { { "positive", AlertDialog.ButtonPositive }, { "negative", AlertDialog.ButtonNegative }, { "neutral", AlertDialog.ButtonNeutral } };
			int which;
			if (names.TryGetValue(button.ToLowerInvariant(), out which)) { }
			else if (d.ButtonTexts.Any(b => string.Equals(b.Value, button, StringComparison.OrdinalIgnoreCase))) which = d.ButtonTexts.First(b => string.Equals(b.Value, button, StringComparison.OrdinalIgnoreCase)).Key;
			else if (d.Items != null && int.TryParse(button, out which)) { }
			else if (d.Items != null && d.Items.Any(i => string.Equals(i, button, StringComparison.OrdinalIgnoreCase))) which = Array.FindIndex(d.Items, i => string.Equals(i, button, StringComparison.OrdinalIgnoreCase));
			else throw new InvalidOperationException("The dialog has no button " + button);
			d.Click(which);
		}

		/// <summary>The first (or Nth) shown view with this id (a name or a number): in the top dialog first, then on the screen.</summary>
		static View Find(string id, int nth = 0)
		{
			if (id == null) throw new InvalidOperationException("Which view?");
			var roots = new List<View>();
			var dialog = ActivityHost.Dialogs.LastOrDefault() as AlertDialog;
			if (dialog != null && dialog.View != null) roots.Add(dialog.View);
			if (ActivityHost.Top != null) roots.Add(ActivityHost.Top.Decor);
			foreach (var root in roots)
			{
				var v = All(root).Where(x => (ActivityHost.IdName(x.Id) == id || x.Id.ToString() == id) && Shown(x, root)).ElementAtOrDefault(nth);
				if (v != null) return v;
			}
			throw new InvalidOperationException("No view " + id + " on the screen");
		}

		static bool Shown(View v, View root)
		{
			for (; v != null && v != root; v = v.Parent ?? Owner(v)) if (v.Visibility != ViewStates.Visible) return false;
			return true;
		}

		static readonly Dictionary<View, View> _owners = new Dictionary<View, View>();
		static View Owner(View v) { View o; return _owners.TryGetValue(v, out o) ? o : null; }

		/// <summary>Every view under a root, list rows included.</summary>
		static IEnumerable<View> All(View v)
		{
			yield return v;
			var children = v is AdapterView list ? list.ItemViews : v is ViewGroup g ? g.Children : Enumerable.Empty<View>();
			foreach (var c in children)
			{
				if (c.Parent == null) _owners[c] = v;
				foreach (var d in All(c)) yield return d;
			}
		}

		#region Printing
		static void Print()
		{
			var sb = new StringBuilder();
			var top = ActivityHost.Top;
			sb.Append("== ").Append(top == null ? "(no activity)" : top.GetType().Name);
			if (top != null && !string.IsNullOrEmpty(top.Title)) sb.Append(" \"").Append(top.Title).Append('"');
			sb.Append("   [stack: ").Append(string.Join(" > ", ActivityHost.BackStack.Select(a => a.GetType().Name))).AppendLine("]");
			if (top != null && top.ContentView != null) Tree(sb, top.ContentView, 1);
			foreach (var d in ActivityHost.Dialogs)
			{
				var a = d as AlertDialog;
				sb.Append("dialog:");
				if (a != null)
				{
					if (!string.IsNullOrEmpty(a.Title)) sb.Append(" \"").Append(a.Title).Append('"');
					if (!string.IsNullOrEmpty(a.Message)) sb.Append(" ").Append(Text(a.Message));
					foreach (var b in a.ButtonTexts) sb.Append("  [").Append(b.Key == -1 ? "positive" : b.Key == -2 ? "negative" : "neutral").Append(": ").Append(b.Value).Append(']');
					if (a.Items != null) for (int i = 0; i < a.Items.Length; i++) sb.Append("  [").Append(i).Append(": ").Append(a.Items[i]).Append(']');
					sb.AppendLine();
					if (a.View != null) Tree(sb, a.View, 1);
				}
				else sb.AppendLine(" " + d.GetType().Name);
			}
			New(sb, "toast", ActivityHost.Toasts, ref _toasts, t => Text(t.Text));
			New(sb, "intent", ActivityHost.ExternalIntents, ref _intents, i => i.ToString());
			New(sb, "broadcast", ActivityHost.Broadcasts, ref _broadcasts, i => i.ToString());
			New(sb, "error", ActivityHost.Errors, ref _errors, e => Android.Util.Log.Writer != null ? e.ToString() : e.GetType().Name + ": " + e.Message);
			Console.Write(sb.ToString());
			Console.Out.Flush();
		}

		static void New<T>(StringBuilder sb, string label, List<T> list, ref int seen, Func<T, string> show)
		{
			lock (list)
			{
				for (; seen < list.Count; seen++) sb.Append(label).Append(": ").AppendLine(show(list[seen]));
			}
		}

		static string Text(string s)
		{
			s = (s ?? "").Replace("\r", "").Replace("\n", "\\n");
			return "\"" + (s.Length > 100 ? s.Substring(0, 97) + "..." : s) + "\"";
		}

		static void Tree(StringBuilder sb, View v, int depth)
		{
			var contentId = ActivityHost.ResolveId("@android:id/content");
			if (v.Id == contentId && v.Context is Activity child && child.Parent != null)
			{
				Line(sb, depth, "(" + child.GetType().Name + ")");
				foreach (var c in ((ViewGroup)v).Children) Tree(sb, c, depth + 1);
				return;
			}
			bool plain = v.Id == 0 && (v.GetType() == typeof(LinearLayout) || v.GetType() == typeof(FrameLayout) || v.GetType() == typeof(RelativeLayout) || v.GetType() == typeof(ScrollView)
				|| v.GetType().Name == "MvxListItemView" || v.Id == contentId);
			if (plain && v.Visibility == ViewStates.Visible)
			{
				foreach (var c in ((ViewGroup)v).Children) Tree(sb, c, depth);
				return;
			}
			var line = new StringBuilder(v.GetType().Name);
			if (v.Id != 0) line.Append(" #").Append(ActivityHost.IdName(v.Id));
			Describe(line, v);
			if (v.Visibility != ViewStates.Visible) { line.Append(v.Visibility == ViewStates.Gone ? " (gone)" : " (invisible)"); Line(sb, depth, line.ToString()); return; }
			Line(sb, depth, line.ToString());
			if (v is AdapterView list)
			{
				var rows = list.ItemViews;
				for (int i = 0; i < rows.Count; i++)
				{
					Line(sb, depth + 1, "[" + i + "]");
					if (rows[i] != null) Tree(sb, rows[i], depth + 2);
				}
			}
			else if (v is ViewGroup g && !(v is TabWidget)) foreach (var c in g.Children) Tree(sb, c, depth + 1);
		}

		static void Line(StringBuilder sb, int depth, string text) { sb.Append(' ', depth * 2).AppendLine(text); }

		static void Describe(StringBuilder s, View v)
		{
			if (v is TextView t)
			{
				if (t.Text.Length > 0) s.Append(' ').Append(Text(t.Text));
				else if (!string.IsNullOrEmpty(t.Hint)) s.Append(" hint=").Append(Text(t.Hint));
			}
			if (v is ICheckable c) s.Append(c.Checked ? " [x]" : " [ ]");
			if (v.Selected) s.Append(" (selected)");
			if (!v.Enabled) s.Append(" (disabled)");
			var url = v.GetType().GetProperty("ImageUrl");
			if (url != null && url.GetValue(v) != null) s.Append(" url=").Append(url.GetValue(v));
			else if (v is ImageView img && img.ImageResource != 0) s.Append(" src=").Append(ActivityHost.GetName(img.ImageResource));
			if (v.BackgroundResource != 0) s.Append(" background=").Append(ActivityHost.GetName(v.BackgroundResource));
			if (v is ProgressBar p && !p.Indeterminate && p.Progress > 0) s.Append(" progress=").Append(p.Progress).Append('/').Append(p.Max);
			if (v is WebView w) s.Append(w.Data != null ? " html=" + Text(w.Data) : w.Url != null ? " url=" + w.Url : "");
			if (v is VideoView vv && vv.VideoPath != null) s.Append(" video=").Append(vv.VideoPath).Append(vv.IsPlaying ? " (playing)" : "");
			if (v is AdapterView a) s.Append(" items=").Append(a.Count);
			if (v is ViewPager pager && pager.Adapter != null) s.Append(" page=").Append(pager.CurrentItem).Append('/').Append(pager.Adapter.Count);
			if (v is SwipeRefreshLayout r && r.Refreshing) s.Append(" (refreshing)");
			if (v is ScrollView sv && sv.ScrolledTo != null) s.Append(" scrolled=").Append(sv.ScrolledTo);
			if (v is TabHost h) s.Append(" tabs: ").Append(string.Join(" ", h.Tabs.Select(x => x.Tag == h.CurrentTabTag ? "[" + x.Tag + "]" : x.Tag)));
		}
		#endregion
	}
}
