// Stands in for the Android SDK's Android.Content types (context, intents, preferences, packages, resources).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.Database;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Content
{
	public enum FileCreationMode { Private = 0, WorldReadable = 1, WorldWriteable = 2, Append = 0x8000 }

	[Flags]
	public enum ActivityFlags
	{
		GrantReadUriPermission = 0x1, GrantWriteUriPermission = 0x2, ClearTask = 0x8000, ReorderToFront = 0x20000,
		ClearTop = 0x4000000, NewTask = 0x10000000, SingleTop = 0x20000000, NoHistory = 0x40000000
	}

	/// <summary>Every context shares the one device: resources, preferences, files and the activity host.</summary>
	public abstract class Context : Java.Lang.Object
	{
		public const string LayoutInflaterService = "layout_inflater";
		public const string InputMethodService = "input_method";

		public virtual Context ApplicationContext { get { return ActivityHost.Application; } }
		public virtual Resources Resources { get { return Resources.System; } }
		public AssetManager Assets { get { return AssetManager.Instance; } }
		public PackageManager PackageManager { get { return PackageManager.Instance; } }
		public string PackageName { get { return ActivityHost.PackageName; } }
		public ContentResolver ContentResolver { get { return ContentResolver.Instance; } }
		public Java.IO.File FilesDir
		{
			get { var d = Path.Combine(ActivityHost.DataDir, "files"); Directory.CreateDirectory(d); return new Java.IO.File(d); }
		}

		public string GetString(int resId) { return ActivityHost.GetValue(resId); }
		public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) { return new TypedArray(set, attrs); }
		/// <summary>
		/// The mode is ignored in this stub, and each call makes a new object that reads the file
		/// again on every lookup; Android returns one cached instance per name.
		/// </summary>
		public ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) { return SharedPreferences.Get(name); }
		public virtual void StartActivity(Intent intent) { ActivityHost.StartActivity(null, intent, -1); }
		/// <summary>
		/// The broadcast is only recorded in ActivityHost.Broadcasts and reaches no receiver,
		/// unlike Android, which delivers it to registered receivers.
		/// </summary>
		public virtual void SendBroadcast(Intent intent) { ActivityHost.Broadcasts.Add(intent); }

		public Java.Lang.Object GetSystemService(string name)
		{
			switch (name)
			{
				case LayoutInflaterService: return LayoutInflater.From(this);
				case InputMethodService: return new InputMethodManager();
				// Only these two service names are known here; any other gives null, while Android
				// returns its real managers for its other service names.
				default: return null;
			}
		}
	}

	public class ContextWrapper : Context
	{
		/// <summary>
		/// The base context is dropped in this stub; Android's ContextWrapper passes its calls on
		/// to it.
		/// </summary>
		public ContextWrapper(Context @base) { }
	}

	public class DialogClickEventArgs : EventArgs
	{
		public DialogClickEventArgs(int which) { Which = which; }
		public int Which { get; }
	}

	public static class DialogInterface { }

	public class ComponentName : Java.Lang.Object
	{
		public ComponentName(string className) { ClassName = className; }
		public string ClassName { get; }
	}

	/// <summary>An intent: an activity type of the app, or an action with data for someone else.</summary>
	public class Intent : Java.Lang.Object
	{
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string ActionOpenDocument = "android.intent.action.OPEN_DOCUMENT";
		public const string ActionChooser = "android.intent.action.CHOOSER";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionMediaMounted = "android.intent.action.MEDIA_MOUNTED";
		public const string CategoryOpenable = "android.intent.category.OPENABLE";
		public const string ExtraText = "android.intent.extra.TEXT";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraTitle = "android.intent.extra.TITLE";
		public const string ExtraIntent = "android.intent.extra.INTENT";

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type)
		{
			ActivityType = type;
			Component = new ComponentName(type.FullName);
		}

		public string Action { get; private set; }
		public Android.Net.Uri Data { get; private set; }
		public string Type { get; private set; }
		public ActivityFlags Flags { get; private set; }
		public ComponentName Component { get; private set; }
		/// <summary>The app's activity class this intent starts; null for an external intent.</summary>
		public Type ActivityType { get; private set; }
		/// <summary>
		/// Never null in this stub; Android's Intent.Extras is null until an extra is put.
		/// </summary>
		public IDictionary<string, object> Extras { get; } = new Dictionary<string, object>();
		internal int RequestCode = -1;
		internal Activity Caller;

		public Intent SetAction(string action) { Action = action; return this; }
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		/// <summary>
		/// The category is ignored here; Android adds it to the intent's categories.
		/// </summary>
		public Intent AddCategory(string category) { return this; }
		public Intent PutExtra(string name, string value) { Extras[name] = value; return this; }
		public Intent PutExtra(string name, Android.Net.Uri value) { Extras[name] = value; return this; }
		public Intent PutExtra(string name, Intent value) { Extras[name] = value; return this; }
		public string GetStringExtra(string name) { object v; return Extras.TryGetValue(name, out v) ? v as string : null; }

		public static Intent CreateChooser(Intent target, string title)
		{
			return new Intent(ActionChooser).PutExtra(ExtraIntent, target).PutExtra(ExtraTitle, title);
		}

		public override string ToString()
		{
			var parts = new List<string>();
			if (Action != null) parts.Add(Action);
			if (Component != null) parts.Add("cmp=" + Component.ClassName);
			if (Data != null) parts.Add("dat=" + Data);
			if (Type != null) parts.Add("typ=" + Type);
			foreach (var e in Extras) parts.Add(e.Key + "=" + e.Value);
			return "Intent { " + string.Join(" ", parts) + " }";
		}
	}

	public interface ISharedPreferencesEditor
	{
		ISharedPreferencesEditor PutString(string key, string value);
		ISharedPreferencesEditor Remove(string key);
		bool Commit();
	}

	public interface ISharedPreferences
	{
		string GetString(string key, string defValue);
		ISharedPreferencesEditor Edit();
	}

	/// <summary>Preferences kept in DataDir/shared_prefs/NAME.xml.</summary>
	class SharedPreferences : ISharedPreferences
	{
		readonly string _file;
		SharedPreferences(string file) { _file = file; }
		public static ISharedPreferences Get(string name) { return new SharedPreferences(Path.Combine(ActivityHost.DataDir, "shared_prefs", name + ".xml")); }

		Dictionary<string, string> Load()
		{
			if (!File.Exists(_file)) return new Dictionary<string, string>();
			return XDocument.Load(_file).Root.Elements().ToDictionary(e => (string)e.Attribute("name"), e => e.Value);
		}

		public string GetString(string key, string defValue) { string v; return Load().TryGetValue(key, out v) ? v : defValue; }
		public ISharedPreferencesEditor Edit() { return new Editor(this); }

		class Editor : ISharedPreferencesEditor
		{
			readonly SharedPreferences _p;
			readonly Dictionary<string, string> _set = new Dictionary<string, string>();
			public Editor(SharedPreferences p) { _p = p; }
			public ISharedPreferencesEditor PutString(string key, string value) { _set[key] = value; return this; }
			public ISharedPreferencesEditor Remove(string key) { _set[key] = null; return this; }
			/// <summary>
			/// Always returns true in this stub, and a failed write throws instead; Android's
			/// Commit returns false when the write fails.
			/// </summary>
			public bool Commit()
			{
				lock (typeof(SharedPreferences))
				{
					var all = _p.Load();
					foreach (var kv in _set) if (kv.Value == null) all.Remove(kv.Key); else all[kv.Key] = kv.Value;
					Directory.CreateDirectory(Path.GetDirectoryName(_p._file));
					new XDocument(new XElement("map", all.Select(kv => new XElement("string", new XAttribute("name", kv.Key), kv.Value)))).Save(_p._file);
				}
				return true;
			}
		}
	}

	/// <summary>No content providers on this device: queries give empty cursors; file and plain-path uris open the file.</summary>
	public class ContentResolver : Java.Lang.Object
	{
		internal static readonly ContentResolver Instance = new ContentResolver();

		/// <summary>The device's contacts, an e-mail address each; a contact's id is its index.</summary>
		public static readonly List<string> Contacts = new List<string>();

		/// <summary>A contact's row (its _id), a contact's e-mails (contact_id = ?), else nothing.</summary>
		public ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			int id;
			if (uri.ToString().StartsWith(Android.Provider.ContactsContract.Contacts.ContentUri + "/") && int.TryParse(uri.LastPathSegment, out id) && id < Contacts.Count)
			{
				var contact = new MatrixCursor(new[] { "_id" });
				contact.AddRow(new object[] { id });
				return contact;
			}
			if (uri.Equals(Android.Provider.ContactsContract.CommonDataKinds.Email.ContentUri))
			{
				var emails = new MatrixCursor(new[] { "contact_id", "data1" });
				if (selectionArgs != null && selectionArgs.Length > 0 && int.TryParse(selectionArgs[0], out id) && id < Contacts.Count)
					emails.AddRow(new object[] { id, Contacts[id] });
				return emails;
			}
			return new MatrixCursor(projection ?? new string[0]);
		}

		public AssetFileDescriptor OpenAssetFileDescriptor(Android.Net.Uri uri, string mode)
		{
			var path = uri.Scheme == "file" || uri.Scheme == null ? uri.Path : null;
			if (path == null || !File.Exists(path)) throw new Java.IO.FileNotFoundException("No content provider: " + uri);
			return new AssetFileDescriptor(new Java.IO.FileDescriptor(path));
		}

		/// <summary>
		/// Does nothing in this stub; Android keeps the granted permission across restarts and
		/// throws when no such grant was given.
		/// </summary>
		public void TakePersistableUriPermission(Android.Net.Uri uri, ActivityFlags modeFlags) { }
	}

	public static class ContentUris
	{
		public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) { return Android.Net.Uri.Parse(contentUri + "/" + id); }
	}
}

namespace Android.Content.PM
{
	public enum ScreenOrientation { Unspecified = -1, Landscape = 0, Portrait = 1, Sensor = 4 }
	[Flags] public enum PackageInfoFlags { Activities = 1, MetaData = 128 }

	public class PackageInfo : Java.Lang.Object
	{
		public string VersionName;
		public int VersionCode;
	}

	public class ResolveInfo : Java.Lang.Object { }

	/// <summary>Knows the app (from its manifest), a browser for http(s) links and a store for market links; no others.</summary>
	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Instance = new PackageManager();

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			int code;
			return new PackageInfo
			{
				VersionName = ActivityHost.Manifest("versionName") ?? "1.0",
				VersionCode = int.TryParse(ActivityHost.Manifest("versionCode"), out code) ? code : 1
			};
		}

		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			var list = new List<ResolveInfo>();
			if (intent.ActivityType != null || intent.Data != null && (intent.Data.Scheme == "http" || intent.Data.Scheme == "https" || intent.Data.Scheme == "market")) list.Add(new ResolveInfo());
			return list;
		}
	}
}

namespace Android.Content.Res
{
	/// <summary>Reads the app's Resources/values*/ files by resource id.</summary>
	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources System = new Resources();

		public class NotFoundException : Java.Lang.RuntimeException { public NotFoundException(string message) : base(message) { } }

		public Android.Graphics.Color GetColor(int id) { return Android.Graphics.Color.ParseColor(ActivityHost.GetValue(id)); }
		public bool GetBoolean(int id) { return ActivityHost.GetValue(id) == "true"; }
	}

	/// <summary>The values of a styleable's attributes, found by attribute name in the layout's attributes.</summary>
	public class TypedArray : Java.Lang.Object
	{
		readonly IAttributeSet _set;
		readonly int[] _attrs;
		internal TypedArray(IAttributeSet set, int[] attrs) { _set = set; _attrs = attrs ?? new int[0]; }

		public string GetString(int index)
		{
			if (_set == null || index < 0 || index >= _attrs.Length) return null;
			var name = ActivityHost.GetName(_attrs[index], "attribute");
			if (name == null) return null;
			var v = _set.GetAttributeValue(name.Substring(name.IndexOf('/') + 1));
			// Only @string references are resolved here; Android resolves references of any
			// resource kind.
			if (v != null && v.StartsWith("@string/")) v = ActivityHost.GetValue("string", v.Substring(8)) ?? v;
			return v;
		}
		public int GetInteger(int index, int defValue) { int i; return int.TryParse(GetString(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : defValue; }
		public float GetFloat(int index, float defValue) { float f; return float.TryParse(GetString(index), NumberStyles.Float, CultureInfo.InvariantCulture, out f) ? f : defValue; }
		/// <summary>
		/// Does nothing in this stub, so the array can still be read afterwards; Android does not
		/// allow use after Recycle.
		/// </summary>
		public void Recycle() { }
	}

	/// <summary>Files of the app's Assets folder.</summary>
	public class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Instance = new AssetManager();
		public string PathOf(string name) { return ActivityHost.AssetsPath == null || name == null ? null : Path.Combine(ActivityHost.AssetsPath, name); }
	}

	public class AssetFileDescriptor : Java.Lang.Object
	{
		public AssetFileDescriptor(Java.IO.FileDescriptor fd) { FileDescriptor = fd; }
		public Java.IO.FileDescriptor FileDescriptor { get; }
	}
}

namespace Android
{
	/// <summary>The platform's own resource ids.</summary>
	public class Resource
	{
		public class Attribute { public const int ButtonStyle = 16842824; }
	}
}
