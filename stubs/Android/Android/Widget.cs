// Stands in for the Android SDK's Android.Widget types (text, buttons, images, layouts, lists, tabs, video, toasts).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum ToastLength { Short = 0, Long = 1 }
	public enum ScrollState { Idle = 0, TouchScroll = 1, Fling = 2 }

	public class Toast : Java.Lang.Object
	{
		public string Text { get; private set; }
		/// <summary>
		/// Ignores the context and the duration; the toast keeps only its text.
		/// </summary>
		public static Toast MakeText(Context context, string text, ToastLength duration) { return new Toast { Text = text }; }
		/// <summary>
		/// Nothing is displayed; the toast is only added to ActivityHost.Toasts.
		/// </summary>
		public void Show() { ActivityHost.Toasts.Add(this); }
	}

	public class TextView : View
	{
		string _text;
		protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public TextView(Context context) : this(context, null) { }
		public TextView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public TextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs == null) return;
			_text = Resolve(attrs.GetAttributeValue("text"));
			Hint = Resolve(attrs.GetAttributeValue("hint"));
		}

		static string Resolve(string v)
		{
			return v != null && v.StartsWith("@string/") ? ActivityHost.GetValue("string", v.Substring(8)) ?? v : v;
		}

		public virtual string Text
		{
			get { return _text ?? ""; }
			set
			{
				var old = Text;
				_text = value;
				TextFormattedValue = null;
				// Raises TextChanged only when the text differs, while Android notifies its text
				// watchers on every setText.
				if (old != Text) TextChanged?.Invoke(this, new TextChangedEventArgs(Text));
			}
		}
		/// <summary>Spanned text; its plain text becomes Text.</summary>
		public Java.Lang.ICharSequence TextFormatted
		{
			get { return TextFormattedValue ?? new Java.Lang.String(Text); }
			set { Text = value == null ? null : value.ToString(); TextFormattedValue = value; }
		}
		Java.Lang.ICharSequence TextFormattedValue;
		public string Hint { get; set; }
		public IMovementMethod MovementMethod { get; set; }
		public Typeface Typeface { get; private set; }
		/// <summary>
		/// Ignores the style argument; Android applies a bold or italic style to the typeface.
		/// </summary>
		public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = tf; }
		public event EventHandler<TextChangedEventArgs> TextChanged;
	}

	public class Button : TextView
	{
		protected Button(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
		public Button(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public Button(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : this(context, null) { }
		public EditText(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public EditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { }
	}

	public class CheckedTextView : TextView, ICheckable
	{
		public CheckedTextView(Context context, IAttributeSet attrs) : base(context, attrs) { Checked = attrs != null && attrs.GetAttributeValue("checked") == "true"; }
		public bool Checked { get; set; }
		public void Toggle() { Checked = !Checked; }
	}

	public interface ICheckable
	{
		bool Checked { get; set; }
		void Toggle();
	}

	public class CompoundButton : Button, ICheckable
	{
		bool _checked;
		public CompoundButton(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public CompoundButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			_checked = attrs != null && attrs.GetAttributeValue("checked") == "true";
		}

		public virtual bool Checked
		{
			get { return _checked; }
			set
			{
				if (_checked == value) return;
				_checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs());
			}
		}
		public virtual void Toggle() { Checked = !Checked; }
		public override bool PerformClick() { if (!Enabled) return false; Toggle(); CallClick(); return true; }
		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public class CheckedChangeEventArgs : EventArgs { }
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ToggleButton : CompoundButton
	{
		public ToggleButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>Checked only by a tap; checking one unchecks the others of its RadioGroup.</summary>
	public class RadioButton : CompoundButton
	{
		public RadioButton(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public override void Toggle() { if (!Checked) Checked = true; }
		public override bool Checked
		{
			get { return base.Checked; }
			set
			{
				base.Checked = value;
				// Unchecks sibling radio buttons under any parent, while Android does this only
				// inside a RadioGroup.
				if (value && Parent != null)
					foreach (var other in Parent.Children.OfType<RadioButton>().Where(r => r != this)) other.Checked = false;
			}
		}
	}

	public class ImageView : View
	{
		public ImageView(Context context) : this(context, null) { }
		public ImageView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs != null) ImageResource = ActivityHost.ResolveReference(attrs.GetAttributeValue("src"));
		}
		/// <summary>The drawable resource shown, 0 if none.</summary>
		public int ImageResource { get; private set; }
		public Drawable Drawable { get; private set; }
		/// <summary>
		/// Loads no image; any nonzero id gives an empty Drawable.
		/// </summary>
		public void SetImageResource(int resId) { ImageResource = resId; Drawable = resId == 0 ? null : new Drawable(); }
	}

	public class ProgressBar : View
	{
		int _progress;
		public ProgressBar(Context context) : this(context, null) { }
		public ProgressBar(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public ProgressBar(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			if (attrs == null) return;
			int n;
			if (int.TryParse(attrs.GetAttributeValue("max"), out n)) Max = n;
			if (int.TryParse(attrs.GetAttributeValue("progress"), out n)) _progress = n;
			Indeterminate = attrs.GetAttributeValue("indeterminate") == "true";
		}
		public int Max { get; set; } = 100;
		public bool Indeterminate { get; set; }
		public virtual int Progress
		{
			get { return _progress; }
			set { var v = Math.Max(0, Math.Min(Max, value)); if (v == _progress) return; _progress = v; OnProgressChanged(v); }
		}
		protected virtual void OnProgressChanged(int progress) { }
	}

	public class SeekBar : ProgressBar
	{
		public SeekBar(Context context) : base(context) { }
		public SeekBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
		protected override void OnProgressChanged(int progress) { ProgressChanged?.Invoke(this, new ProgressChangedEventArgs(this, progress, false)); }

		public class ProgressChangedEventArgs : EventArgs
		{
			public ProgressChangedEventArgs(SeekBar seekBar, int progress, bool fromUser) { SeekBar = seekBar; Progress = progress; FromUser = fromUser; }
			public SeekBar SeekBar { get; }
			public int Progress { get; }
			public bool FromUser { get; }
		}
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context) { }
		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class LinearLayout : ViewGroup
	{
		public LinearLayout(Context context) : base(context) { }
		public LinearLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RelativeLayout : ViewGroup
	{
		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class ScrollView : FrameLayout
	{
		public ScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public FocusSearchDirection? ScrolledTo { get; private set; }
		public bool FullScroll(FocusSearchDirection direction) { ScrolledTo = direction; return true; }
	}

	public class HorizontalScrollView : FrameLayout
	{
		public HorizontalScrollView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class RadioGroup : LinearLayout
	{
		public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	#region Adapters and lists
	public interface IAdapter
	{
		int Count { get; }
		View GetView(int position, View convertView, ViewGroup parent);
		int GetItemViewType(int position);
	}

	public interface IListAdapter : IAdapter { }

	public interface ISectionIndexer
	{
		int GetPositionForSection(int section);
		int GetSectionForPosition(int position);
		Java.Lang.Object[] GetSections();
	}

	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter
	{
		protected BaseAdapter() { }
		public abstract int Count { get; }
		public abstract View GetView(int position, View convertView, ViewGroup parent);
		public virtual int GetItemViewType(int position) { return 0; }
		public virtual int ViewTypeCount { get { return 1; } }
		public event EventHandler DataSetChanged;
		public virtual void NotifyDataSetChanged() { DataSetChanged?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>A view of adapter items; the items' views are made (and reused by position) when asked for.</summary>
	public abstract class AdapterView : ViewGroup
	{
		readonly Dictionary<int, View> _itemViews = new Dictionary<int, View>();
		IListAdapter _adapter;
		protected AdapterView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public virtual IListAdapter Adapter { get { return _adapter; } set { _adapter = value; _itemViews.Clear(); } }
		public int Count { get { return Adapter == null ? 0 : Adapter.Count; } }

		/// <summary>The view of item N (made through the adapter, reusing the view it made before for N).</summary>
		public View GetItemView(int position)
		{
			View old;
			_itemViews.TryGetValue(position, out old);
			if (old != null && Adapter.GetItemViewType(position) != (int)(old.ItemViewType ?? -1)) old = null;
			var v = Adapter.GetView(position, old, this);
			if (v != null) { v.ItemViewType = Adapter.GetItemViewType(position); _itemViews[position] = v; }
			return v;
		}

		public IList<View> ItemViews { get { return Enumerable.Range(0, Count).Select(GetItemView).ToList(); } }

		public event EventHandler<ItemClickEventArgs> ItemClick;

		/// <summary>A tap on item N.</summary>
		public virtual bool PerformItemClick(View view, int position, long id)
		{
			var h = ItemClick;
			if (h == null) return false;
			// The event arguments carry no view, position or id, unlike Android's item click
			// arguments.
			h(this, new ItemClickEventArgs());
			return true;
		}

		public class ItemClickEventArgs : EventArgs { }
	}

	public abstract class AbsListView : AdapterView
	{
		IOnScrollListener _scroll;
		protected AbsListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>Every item is on screen on this device.</summary>
		public int FirstVisiblePosition { get { return 0; } }
		public int LastVisiblePosition { get { return Count - 1; } }
		public void SetOnScrollListener(IOnScrollListener l) { _scroll = l; }
		/// <summary>A scroll by the user that comes to rest.</summary>
		public void Scroll()
		{
			if (_scroll == null) return;
			_scroll.OnScrollStateChanged(this, ScrollState.TouchScroll);
			_scroll.OnScroll(this, FirstVisiblePosition, Count, Count);
			_scroll.OnScrollStateChanged(this, ScrollState.Idle);
		}

		public interface IOnScrollListener
		{
			void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount);
			void OnScrollStateChanged(AbsListView view, ScrollState scrollState);
		}
	}

	public class ListView : AbsListView
	{
		public ListView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Does nothing here; Android selects the item and scrolls to it.
		/// </summary>
		public virtual void SetSelection(int position) { }
	}

	#endregion

	#region Tabs
	public class TabWidget : LinearLayout
	{
		public TabWidget(Context context) : base(context) { }
		public TabWidget(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>Tabs with indicators in android:id/tabs and contents in android:id/tabcontent: a view by id, or a child activity started from an intent when its tab first shows.</summary>
	public class TabHost : FrameLayout
	{
		readonly List<TabSpec> _tabs = new List<TabSpec>();
		int _current = -1;

		public TabHost(Context context) : base(context) { }
		public TabHost(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public TabWidget TabWidget { get { return Find<TabWidget>("tabs", () => new TabWidget(Context)); } }
		public FrameLayout TabContentView { get { return Find<FrameLayout>("tabcontent", () => new FrameLayout(Context)); } }
		public IList<TabSpec> Tabs { get { return _tabs.AsReadOnly(); } }
		public string CurrentTabTag { get { return _current >= 0 ? _tabs[_current].Tag : null; } }
		public event EventHandler<TabChangeEventArgs> TabChanged;

		T Find<T>(string id, Func<T> make) where T : View
		{
			var rid = ActivityHost.ResolveId("@android:id/" + id);
			var v = FindViewById(rid) as T;
			if (v == null) { v = make(); v.Id = rid; AddView(v); }
			return v;
		}

		public TabSpec NewTabSpec(string tag) { return new TabSpec(this, tag); }

		public void AddTab(TabSpec spec)
		{
			if (spec.Indicator == null) spec.SetIndicator(spec.Tag);
			TabWidget.AddView(spec.Indicator);
			if (spec.ContentId != 0) { var v = TabContentView.FindViewById(spec.ContentId); if (v != null) v.Visibility = ViewStates.Gone; }
			_tabs.Add(spec);
			if (_current == -1) SetCurrentTab(0);
		}

		public void SetCurrentTabByTag(string tag)
		{
			int i = _tabs.FindIndex(t => t.Tag == tag);
			if (i >= 0) SetCurrentTab(i);
		}

		public void SetCurrentTab(int index)
		{
			if (index < 0 || index >= _tabs.Count || index == _current) return;
			if (_current >= 0) _tabs[_current].Close();
			_current = index;
			_tabs[index].Open();
			TabChanged?.Invoke(this, new TabChangeEventArgs(_tabs[index].Tag));
		}

		public class TabChangeEventArgs : EventArgs
		{
			public TabChangeEventArgs(string tabId) { TabId = tabId; }
			public string TabId { get; }
		}

		public class TabSpec : Java.Lang.Object
		{
			readonly TabHost _host;
			internal TabSpec(TabHost host, string tag) { _host = host; Tag = tag; }
			public string Tag { get; }
			public View Indicator { get; private set; }
			public int ContentId { get; private set; }
			public Intent ContentIntent { get; private set; }
			/// <summary>The activity showing this tab's intent, once the tab has shown.</summary>
			public Activity Activity { get; private set; }
			internal View ContentView { get { return Activity != null ? (View)Activity.Decor : ContentId != 0 ? _host.TabContentView.FindViewById(ContentId) : null; } }

			public TabSpec SetIndicator(View view) { Indicator = view; return this; }
			public TabSpec SetIndicator(string label) { Indicator = new TextView(_host.Context) { Text = label }; return this; }
			public TabSpec SetContent(int viewId) { ContentId = viewId; return this; }
			public TabSpec SetContent(Intent intent) { ContentIntent = intent; return this; }

			internal void Open()
			{
				var owner = _host.Context as Activity;
				if (ContentIntent != null)
				{
					if (Activity == null || Activity.IsDestroyed) Activity = ActivityHost.StartChild(owner, ContentIntent);
					if (Activity.Decor.Parent == null) _host.TabContentView.AddView(Activity.Decor);
					owner.ShowChild(Activity);
				}
				else
				{
					if (owner != null) owner.ShowChild(null);
					var v = ContentView;
					if (v != null) v.Visibility = ViewStates.Visible;
				}
			}

			internal void Close()
			{
				if (Activity != null) { if (Activity.Decor.Parent != null) _host.TabContentView.RemoveView(Activity.Decor); }
				else { var v = ContentView; if (v != null) v.Visibility = ViewStates.Gone; }
			}
		}
	}
	#endregion

	#region Video
	public class MediaController : FrameLayout
	{
		public MediaController(Context context) : base(context) { }
		public void SetAnchorView(View view) { }
	}

	/// <summary>Plays nothing: a set video is "prepared" on the main thread.</summary>
	public class VideoView : SurfaceView
	{
		MediaPlayer.IOnErrorListener _error;
		MediaPlayer.IOnPreparedListener _prepared;
		public VideoView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string VideoPath { get; private set; }
		public bool IsPlaying { get; private set; }
		public int CurrentPosition { get; private set; }
		public MediaController MediaController { get; private set; }
		public event EventHandler Completion;
		public event EventHandler Prepared;

		public void SetVideoURI(Android.Net.Uri uri) { SetVideoPath(uri == null ? null : uri.ToString()); }
		public void SetVideoPath(string path)
		{
			VideoPath = path;
			IsPlaying = false;
			CurrentPosition = 0;
			Post(() =>
			{
				if (VideoPath != path) return;
				var mp = new MediaPlayer();
				mp.SetDataSource(path);
				if (_prepared != null) _prepared.OnPrepared(mp);
				Prepared?.Invoke(this, EventArgs.Empty);
			});
		}
		public void SeekTo(int msec) { CurrentPosition = msec; }
		/// <summary>
		/// Only sets the flag: nothing plays, the position does not advance, and Completion is
		/// never raised.
		/// </summary>
		public void Start() { IsPlaying = VideoPath != null; }
		public void Pause() { IsPlaying = false; }
		public void SetMediaController(MediaController controller) { MediaController = controller; }
		public void SetOnErrorListener(MediaPlayer.IOnErrorListener l) { _error = l; }
		public void SetOnPreparedListener(MediaPlayer.IOnPreparedListener l) { _prepared = l; }
	}
	#endregion
}

namespace Android.Webkit
{
	public class WebView : Android.Views.View
	{
		public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public string Data { get; private set; }
		public string Url { get; private set; }
		/// <summary>
		/// Ignores mimeType and encoding and renders nothing; the data is only stored.
		/// </summary>
		public void LoadData(string data, string mimeType, string encoding) { Data = data; Url = null; }
	}
}
