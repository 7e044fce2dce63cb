// Stands in for the Android SDK's system side: the activity manager, the main thread and the app's resources.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using Android.Content.Res;

namespace Android.App
{
	/// <summary>
	/// The device: the app's resources and data folder, one main (UI) thread fed by a queue, the back stack
	/// of activities and what the app showed outside itself (external intents, broadcasts, toasts, dialogs).
	/// </summary>
	public static class ActivityHost
	{
		#region Settings
		/// <summary>The app's Resource class (nested Layout, Id, String, Color, ...).</summary>
		public static Type ResourceType { get; private set; }
		/// <summary>The app's Resources folder (layout/, values/, drawable/, raw/).</summary>
		public static string ResourcesPath { get; private set; }
		public static string AssetsPath { get; set; }
		public static string ManifestPath { get; set; }
		/// <summary>Picks values-sw600dp / values-large (and layout-*) over the plain folders.</summary>
		public static bool Tablet { get { return _tablet; } set { _tablet = value; _values = null; } }
		static bool _tablet;
		/// <summary>Where preferences, files and the external storage live.</summary>
		public static string DataDir { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-device");
		public static string PackageName { get { return Manifest("package") ?? "app"; } }

		public static void RegisterApp(Type resourceType, string resourcesPath)
		{
			ResourceType = resourceType;
			ResourcesPath = resourcesPath;
			_ids = null; _values = null;
			Runtime.ResourceIdManager.UpdateIdValues();
		}

		public static string Manifest(string attribute)
		{
			if (ManifestPath == null || !File.Exists(ManifestPath)) return null;
			var root = XDocument.Load(ManifestPath).Root;
			var a = root.Attributes().FirstOrDefault(x => x.Name.LocalName == attribute);
			return a == null ? null : a.Value;
		}
		#endregion

		#region Resource ids
		static Dictionary<string, int> _ids;
		static Dictionary<int, string> _names;
		static int _nextId = 0x7f0f0000;
		static readonly string[] AndroidIds = { "content", "tabhost", "tabs", "tabcontent", "list", "empty", "text1", "text2", "icon", "title", "button1", "button2", "button3" };

		static void LoadIds()
		{
			if (_ids != null) return;
			_ids = new Dictionary<string, int>();
			_names = new Dictionary<int, string>();
			for (int i = 0; i < AndroidIds.Length; i++) Add("android:id/" + AndroidIds[i], 0x01020000 + i);
			var types = new List<Type>();
			if (ResourceType != null) types.Add(ResourceType);
			types.AddRange(AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(SafeTypes).Where(t => t.Name == "Resource" && t != ResourceType && t.GetNestedType("Attribute") != null));
			foreach (var t in types)
				foreach (var kind in t.GetNestedTypes())
					foreach (var f in kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.FieldType == typeof(int)))
						if (!_ids.ContainsKey(kind.Name.ToLowerInvariant() + "/" + f.Name)) Add(kind.Name.ToLowerInvariant() + "/" + f.Name, (int)f.GetValue(null));
		}

		static void Add(string key, int id)
		{
			_ids[key] = id;
			if (!_names.ContainsKey(id)) _names[id] = key;
		}

		public static IEnumerable<Type> SafeTypes(Assembly a)
		{
			try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
		}

		/// <summary>The id of a resource by kind ("id", "layout", "string", "color", "drawable", "attribute", ...) and name; 0 if none.</summary>
		public static int GetId(string kind, string name)
		{
			LoadIds();
			int id;
			return _ids.TryGetValue(kind + "/" + name, out id) ? id : 0;
		}

		/// <summary>The "kind/name" of a resource id, or null.</summary>
		public static string GetName(int id, string kind = null)
		{
			LoadIds();
			string n;
			if (kind != null) return _ids.Where(kv => kv.Value == id && kv.Key.StartsWith(kind + "/")).Select(kv => kv.Key).FirstOrDefault();
			return _names.TryGetValue(id, out n) ? n : null;
		}

		/// <summary>The name of a view id (without "id/"); a number when unknown.</summary>
		public static string IdName(int id)
		{
			var n = GetName(id);
			return n == null ? id.ToString() : n.Substring(n.IndexOf('/') + 1);
		}

		/// <summary>Resolves "@+id/x", "@id/x", "@android:id/x"; an id the Resource class lacks gets a fresh number.</summary>
		public static int ResolveId(string value)
		{
			if (string.IsNullOrEmpty(value)) return 0;
			var v = value.TrimStart('@').Replace("+", "");
			int id = v.StartsWith("android:") ? GetId("android:id", v.Substring(v.IndexOf('/') + 1)) : GetId("id", v.Substring(v.IndexOf('/') + 1));
			if (id != 0) return id;
			if (int.TryParse(value, out id)) return id;
			LoadIds();
			id = _nextId++;
			Add((v.StartsWith("android:") ? "android:id/" : "id/") + v.Substring(v.IndexOf('/') + 1), id);
			return id;
		}

		/// <summary>Resolves "@kind/name" to its id.</summary>
		public static int ResolveReference(string value)
		{
			if (string.IsNullOrEmpty(value) || value[0] != '@') return 0;
			var parts = value.Substring(1).Replace("+", "").Split('/');
			if (parts.Length != 2) return 0;
			return parts[0] == "id" || parts[0] == "android:id" ? ResolveId(value) : GetId(parts[0] == "bool" ? "boolean" : parts[0], parts[1]);
		}
		#endregion

		#region Resource files
		static Dictionary<string, string> _values;

		static IEnumerable<string> Qualified(string kind)
		{
			if (ResourcesPath == null) yield break;
			if (Tablet) { yield return System.IO.Path.Combine(ResourcesPath, kind + "-sw600dp"); yield return System.IO.Path.Combine(ResourcesPath, kind + "-large"); }
			yield return System.IO.Path.Combine(ResourcesPath, kind);
		}

		/// <summary>The file of a layout id (layout/NAME.axml or .xml, tablet folders first).</summary>
		public static string LayoutFile(int layoutId)
		{
			var name = GetName(layoutId);
			if (name == null || !name.StartsWith("layout/")) throw new Resources.NotFoundException("No layout with id " + layoutId);
			name = name.Substring(7);
			foreach (var dir in Qualified("layout").Where(Directory.Exists))
			{
				var file = Directory.GetFiles(dir).FirstOrDefault(f => System.IO.Path.GetFileNameWithoutExtension(f) == name)
					?? Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(System.IO.Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
				if (file != null) return file;
			}
			throw new Resources.NotFoundException("No layout file for " + name + " in " + ResourcesPath);
		}

		/// <summary>A value from values*/ *.xml by kind (string, color, bool, dimen, integer) and name; null if none.</summary>
		public static string GetValue(string kind, string name)
		{
			if (_values == null)
			{
				var values = new Dictionary<string, string>();
				foreach (var dir in Qualified("values").Reverse().Where(Directory.Exists))
					foreach (var file in Directory.GetFiles(dir, "*.xml"))
						foreach (var e in XDocument.Load(file).Root.Elements())
						{
							var n = (string)e.Attribute("name");
							if (n == null) continue;
							var k = e.Name.LocalName == "item" ? (string)e.Attribute("type") : e.Name.LocalName;
							values[k + "/" + n] = e.Value;
						}
				_values = values;
			}
			string v;
			if (!_values.TryGetValue(kind + "/" + name, out v)) return null;
			return v.StartsWith("@") && v.Contains("/") ? GetValue(v.Substring(1, v.IndexOf('/') - 1), v.Substring(v.IndexOf('/') + 1)) : v;
		}

		/// <summary>The value of a resource id; the kind comes from the Resource class.</summary>
		public static string GetValue(int id)
		{
			var n = GetName(id);
			if (n == null) throw new Resources.NotFoundException("Resource ID #0x" + id.ToString("x"));
			var kind = n.Substring(0, n.IndexOf('/'));
			var v = GetValue(kind == "boolean" ? "bool" : kind, n.Substring(kind.Length + 1));
			if (v == null) throw new Resources.NotFoundException(n);
			return v;
		}
		#endregion

		#region Main thread
		static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
		static int _uiThread;
		public static readonly List<Exception> Errors = new List<Exception>();

		/// <summary>Makes the calling thread the main thread; awaits on it come back to it through the queue.</summary>
		public static void AttachMainThread()
		{
			_uiThread = Thread.CurrentThread.ManagedThreadId;
			SynchronizationContext.SetSynchronizationContext(new MainContext());
		}

		public static bool IsMainThread { get { return Thread.CurrentThread.ManagedThreadId == _uiThread; } }

		public static void Post(Action action) { _queue.Add(action); }

		public static void RunOnUiThread(Action action)
		{
			if (IsMainThread) action(); else Post(action);
		}

		/// <summary>Runs queued work on the calling (main) thread until none has come for idleMs milliseconds.</summary>
		public static void Pump(int idleMs = 0)
		{
			if (!IsMainThread) AttachMainThread();
			Action a;
			while (_queue.TryTake(out a, idleMs))
			{
				try { a(); }
				catch (Exception e) { Errors.Add(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
			}
		}

		class MainContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) { ActivityHost.Post(() => d(state)); }
			public override void Send(SendOrPostCallback d, object state)
			{
				if (IsMainThread) { d(state); return; }
				using (var done = new ManualResetEventSlim())
				{
					ActivityHost.Post(() => { try { d(state); } finally { done.Set(); } });
					done.Wait();
				}
			}
			public override SynchronizationContext CreateCopy() { return this; }
		}
		#endregion

		#region Activities
		static Application _application;
		public static Application Application { get { return _application ?? (_application = new Application()); } }
		/// <summary>The task's activities, bottom first.</summary>
		public static readonly List<Activity> BackStack = new List<Activity>();
		public static Activity Top { get { return BackStack.LastOrDefault(); } }
		/// <summary>Intents that no activity of the app handles (ACTION_VIEW, SEND, chooser, ...), in order.</summary>
		public static readonly List<Intent> ExternalIntents = new List<Intent>();
		public static readonly List<Intent> Broadcasts = new List<Intent>();
		public static readonly List<Toast> Toasts = new List<Toast>();
		/// <summary>Dialogs now showing, the last on top.</summary>
		public static readonly List<Dialog> Dialogs = new List<Dialog>();
		/// <summary>Raised for each lifecycle step: (activity, "create" | "start" | "resume" | "pause" | "stop" | "destroy").</summary>
		public static event Action<Activity, string> Lifecycle;

		internal static void Raise(Activity a, string step) { var h = Lifecycle; if (h != null) h(a, step); }

		/// <summary>Starts the app's activity of an intent (on the main thread, after the caller returns) or records an external intent.</summary>
		public static void StartActivity(Activity caller, Intent intent, int requestCode)
		{
			if (intent.ActivityType == null)
			{
				intent.RequestCode = requestCode;
				intent.Caller = caller;
				ExternalIntents.Add(intent);
				return;
			}
			Post(() => Launch(intent, caller, requestCode));
		}

		/// <summary>Starts the activity marked MainLauncher in an assembly.</summary>
		public static void LaunchMain(Assembly app)
		{
			var type = SafeTypes(app).FirstOrDefault(t => t.GetCustomAttributes<ActivityAttribute>().Any(a => a.MainLauncher));
			if (type == null) throw new InvalidOperationException("No activity with MainLauncher = true in " + app.GetName().Name);
			var intent = new Intent(Application, type);
			intent.SetAction(Intent.ActionMain);
			StartActivity(null, intent, -1);
		}

		static void Launch(Intent intent, Activity caller, int requestCode)
		{
			var type = intent.ActivityType;
			if ((intent.Flags & ActivityFlags.ClearTask) != 0)
				foreach (var a in BackStack.ToList()) Destroy(a, false);
			else if ((intent.Flags & ActivityFlags.ClearTop) != 0)
			{
				int i = BackStack.FindLastIndex(a => a.GetType() == type);
				if (i >= 0) foreach (var a in BackStack.Skip(i).Reverse().ToList()) Destroy(a, false);
			}
			var prev = Top;
			if (prev != null) prev.PerformPause();
			var act = (Activity)Activator.CreateInstance(type);
			act.Intent = intent;
			act.Caller = caller;
			act.RequestCode = requestCode;
			BackStack.Add(act);
			try
			{
				act.PerformCreate();
				if (!act.IsFinishing) { act.PerformStart(); act.PerformResume(); }
			}
			catch (Exception e)
			{
				BackStack.Remove(act);
				Errors.Add(e);
				if (prev != null && Top == prev) prev.PerformResume();
				return;
			}
			if (act.IsFinishing) { Destroy(act, true); return; }
			if (prev != null && BackStack.Contains(prev))
			{
				if (prev.NoHistory || prev.IsFinishing) Destroy(prev, false);
				else prev.PerformStop();
			}
		}

		/// <summary>Starts a child activity inside a parent (a tab's content); its state follows the parent's.</summary>
		public static Activity StartChild(Activity parent, Intent intent)
		{
			var act = (Activity)Activator.CreateInstance(intent.ActivityType);
			act.Intent = intent;
			act.Parent = parent;
			act.RequestCode = -1;
			parent.Children.Add(act);
			act.PerformCreate();
			return act;
		}

		internal static void Finish(Activity act)
		{
			if (act.Parent != null) { act.Parent.Finish(); return; }
			Post(() => Destroy(act, true));
		}

		static void Destroy(Activity act, bool resumeNext)
		{
			if (!BackStack.Contains(act)) return;
			bool wasTop = act == Top;
			act.PerformPause();
			act.PerformStop();
			act.PerformDestroy();
			BackStack.Remove(act);
			if (act.RequestCode >= 0 && act.Caller != null && BackStack.Contains(act.Caller))
				act.Caller.PerformActivityResult(act.RequestCode, Result.Canceled, null);
			if (wasTop && resumeNext && Top != null) { Top.PerformStart(); Top.PerformResume(); }
		}

		/// <summary>The back key: cancels the top dialog, else goes to the top activity.</summary>
		public static void Back()
		{
			var d = Dialogs.LastOrDefault();
			if (d != null) { if (d.Cancelable) d.Cancel(); return; }
			if (Top != null) Top.OnBackPressed();
		}

		/// <summary>The newest external intent started for a result and not answered yet, or null.</summary>
		public static Intent Waiting { get { return ExternalIntents.LastOrDefault(i => i.Caller != null && i.RequestCode >= 0); } }

		/// <summary>Answers an external intent that was started for a result (as the other app would), once.</summary>
		public static void DeliverResult(Intent external, Result result, Intent data)
		{
			var caller = external.Caller;
			var requestCode = external.RequestCode;
			external.RequestCode = -1;
			if (caller != null && requestCode >= 0) Post(() => caller.PerformActivityResult(requestCode, result, data));
		}
		#endregion
	}
}
