// Stands in for the Android SDK's Android.App types (activities, application, dialogs).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
	public enum Result { Canceled = 0, Ok = -1, FirstUser = 1 }

	[AttributeUsage(AttributeTargets.Class)]
	public class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public bool MainLauncher { get; set; }
		public bool NoHistory { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : ContextWrapper
	{
		public Application() : base(null) { }
		/// <summary>The application context.</summary>
		public static Context Context { get { return ActivityHost.Application; } }
	}

	public class ActionBar : Java.Lang.Object
	{
		/// <summary>
		/// Hide does nothing in this stub, while on Android it hides the action bar from the
		/// window.
		/// </summary>
		public void Hide() { }
	}

	/// <summary>An activity: content view, lifecycle (run by ActivityHost), results.</summary>
	public class Activity : ContextThemeWrapper
	{
		enum State { New, Created, Started, Resumed, Paused, Stopped, Destroyed }
		State _state;
		LayoutInflater _inflater;
		ActionBar _actionBar;
		string _title;

		public Activity() : base(null) { Decor = new FrameLayout(this) { Id = ActivityHost.ResolveId("@android:id/content") }; }

		public Intent Intent { get; set; }
		public Activity Parent { get; internal set; }
		internal readonly List<Activity> Children = new List<Activity>();
		internal Activity Caller;
		internal int RequestCode = -1;
		/// <summary>The window's content frame; the layout set by SetContentView is its only child.</summary>
		public FrameLayout Decor { get; }
		public View ContentView { get { return Decor.ChildCount > 0 ? Decor.GetChildAt(0) : null; } }
		public bool IsFinishing { get; private set; }
		public bool IsDestroyed { get { return _state == State.Destroyed; } }
		/// <summary>The child activity whose content shows now (tabs).</summary>
		public Activity CurrentChild { get; internal set; }
		public ActivityAttribute Attribute { get { return (ActivityAttribute)System.Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute)); } }
		internal bool NoHistory { get { var a = Attribute; return (a != null && a.NoHistory) || (Intent != null && (Intent.Flags & ActivityFlags.NoHistory) != 0); } }

		public string Title
		{
			get { return _title ?? (Attribute != null ? Attribute.Label : null); }
			set { _title = value; }
		}
		public ActionBar ActionBar { get { return _actionBar ?? (_actionBar = new ActionBar()); } }
		public LayoutInflater LayoutInflater { get { return _inflater ?? (_inflater = LayoutInflater.From(this)); } }
		public override Context ApplicationContext { get { return ActivityHost.Application; } }
		/// <summary>
		/// This stub ignores the feature and always returns true, while Android enables the feature
		/// on the window and returns whether it is supported.
		/// </summary>
		public bool RequestWindowFeature(WindowFeatures feature) { return true; }

		public virtual void SetContentView(int layoutResID) { SetContentView(LayoutInflater.Inflate(layoutResID, null)); }

		public virtual void SetContentView(View view)
		{
			Decor.RemoveAllViews();
			if (view != null) Decor.AddView(view);
		}

		public T FindViewById<T>(int id) where T : View { return Decor.FindViewById<T>(id); }

		public virtual void Finish() { IsFinishing = true; ActivityHost.Finish(this); }

		public override void StartActivity(Intent intent) { ActivityHost.StartActivity(Parent ?? this, intent, -1); }
		public virtual void StartActivityForResult(Intent intent, int requestCode) { ActivityHost.StartActivity(this, intent, requestCode); }
		public void RunOnUiThread(Action action) { ActivityHost.RunOnUiThread(action); }
		/// <summary>
		/// This stub only runs the query, while Android's managedQuery also ties the cursor to the
		/// activity's lifecycle and closes it when the activity is destroyed.
		/// </summary>
		public ICursor ManagedQuery(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return ContentResolver.Query(uri, projection, selection, selectionArgs, sortOrder);
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnRestart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		/// <summary>The back key; by default finishes the activity.</summary>
		public virtual void OnBackPressed() { Finish(); }

		internal void PerformCreate()
		{
			_state = State.Created;
			ActivityHost.Raise(this, "create");
			// OnCreate always gets a null bundle here, while Android passes the saved instance
			// state when an activity is re-created.
			OnCreate(null);
		}

		internal void PerformStart()
		{
			if (_state != State.Created && _state != State.Stopped) return;
			if (_state == State.Stopped) OnRestart();
			_state = State.Started;
			ActivityHost.Raise(this, "start");
			OnStart();
			foreach (var c in Children.Where(c => c == CurrentChild)) c.PerformStart();
		}

		internal void PerformResume()
		{
			if (_state == State.Created || _state == State.Stopped) PerformStart();
			if (_state != State.Started && _state != State.Paused) return;
			_state = State.Resumed;
			ActivityHost.Raise(this, "resume");
			OnResume();
			if (CurrentChild != null) CurrentChild.PerformResume();
		}

		internal void PerformPause()
		{
			if (_state != State.Resumed) return;
			if (CurrentChild != null) CurrentChild.PerformPause();
			_state = State.Paused;
			ActivityHost.Raise(this, "pause");
			OnPause();
		}

		internal void PerformStop()
		{
			PerformPause();
			if (_state != State.Paused && _state != State.Started) return;
			foreach (var c in Children) c.PerformStop();
			_state = State.Stopped;
			ActivityHost.Raise(this, "stop");
			OnStop();
		}

		internal void PerformDestroy()
		{
			if (_state == State.Destroyed) return;
			PerformStop();
			foreach (var c in Children.ToList()) c.PerformDestroy();
			_state = State.Destroyed;
			ActivityHost.Raise(this, "destroy");
			OnDestroy();
			foreach (var d in ActivityHost.Dialogs.Where(d => d.Context == this).ToList()) d.Dismiss();
		}

		internal void PerformActivityResult(int requestCode, Result resultCode, Intent data) { OnActivityResult(requestCode, resultCode, data); }

		/// <summary>Shows a child activity (a tab's content) and pauses the one shown before.</summary>
		internal void ShowChild(Activity child)
		{
			if (CurrentChild == child) return;
			if (CurrentChild != null) CurrentChild.PerformPause();
			CurrentChild = child;
			if (child == null) return;
			if (_state == State.Resumed) child.PerformResume();
			else if (_state == State.Started || _state == State.Paused) child.PerformStart();
		}
	}

	public class Dialog : Java.Lang.Object
	{
		public Dialog(Context context) { Context = context; }
		public Context Context { get; }
		public bool IsShowing { get; private set; }
		public bool Cancelable { get; set; } = true;
		public event EventHandler DismissEvent;
		public event EventHandler CancelEvent;
		public virtual void Show()
		{
			if (IsShowing) return;
			IsShowing = true;
			ActivityHost.Dialogs.Add(this);
		}
		public void Dismiss()
		{
			if (!IsShowing) return;
			IsShowing = false;
			ActivityHost.Dialogs.Remove(this);
			DismissEvent?.Invoke(this, EventArgs.Empty);
		}
		public void Cancel() { CancelEvent?.Invoke(this, EventArgs.Empty); Dismiss(); }
	}

	/// <summary>A dialog with title, message, an optional view, up to three buttons or a list of items.</summary>
	public class AlertDialog : Dialog
	{
		public const int ButtonPositive = -1, ButtonNegative = -2, ButtonNeutral = -3;
		internal AlertDialog(Context context) : base(context) { }
		public string Title { get; set; }
		public string Message { get; set; }
		public View View { get; set; }
		public string[] Items { get; set; }
		internal EventHandler<DialogClickEventArgs> ItemHandler;
		internal readonly SortedDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>> Buttons = new SortedDictionary<int, Tuple<string, EventHandler<DialogClickEventArgs>>>();

		/// <summary>The buttons by which (-1 positive, -2 negative, -3 neutral) and text.</summary>
		public IEnumerable<KeyValuePair<int, string>> ButtonTexts { get { return Buttons.Select(b => new KeyValuePair<int, string>(b.Key, b.Value.Item1)); } }

		/// <summary>Taps a button (which &lt; 0) or an item (which &gt;= 0); the dialog closes after the handler ran, as on Android.</summary>
		public void Click(int which)
		{
			var handler = which >= 0 ? ItemHandler : Buttons.ContainsKey(which) ? Buttons[which].Item2 : null;
			if (which >= 0 && (Items == null || which >= Items.Length)) throw new ArgumentOutOfRangeException(nameof(which));
			if (which < 0 && !Buttons.ContainsKey(which)) throw new ArgumentException("No such button: " + which);
			handler?.Invoke(this, new DialogClickEventArgs(which));
			Dismiss();
		}

		public class Builder
		{
			readonly AlertDialog _d;
			public Builder(Context context) { _d = new AlertDialog(context); }
			/// <summary>
			/// The theme is ignored in this stub, while Android builds the dialog with the given
			/// theme.
			/// </summary>
			public Builder(Context context, int theme) : this(context) { }
			public Builder SetTitle(string title) { _d.Title = title; return this; }
			public Builder SetMessage(string message) { _d.Message = message; return this; }
			public Builder SetCancelable(bool cancelable) { _d.Cancelable = cancelable; return this; }
			public Builder SetView(View view) { _d.View = view; return this; }
			public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler) { _d.Items = items; _d.ItemHandler = handler; return this; }
			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(ButtonPositive, text, handler); }
			public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(ButtonNegative, text, handler); }
			public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) { return Button(ButtonNeutral, text, handler); }
			Builder Button(int which, string text, EventHandler<DialogClickEventArgs> handler) { _d.Buttons[which] = Tuple.Create(text, handler); return this; }
			public AlertDialog Create() { return _d; }
			public AlertDialog Show() { _d.Show(); return _d; }
		}
	}
}

namespace Android.App.Admin { public class DevicePolicyManager : Java.Lang.Object { } }
namespace Android.App.Backup { public class BackupManager : Java.Lang.Object { } }
