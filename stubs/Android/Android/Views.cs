// Stands in for the Android SDK's Android.Views types (views, view groups, the layout inflater, input events).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
	public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
	public enum WindowFeatures { OptionsPanel = 0, NoTitle = 1, Progress = 2, ActionBar = 8 }
	public enum FocusSearchDirection { Backward = 1, Forward = 2, Left = 17, Up = 33, Right = 66, Down = 130 }
	public enum MeasureSpecMode { Unspecified = 0, Exactly = 0x40000000, AtMost = int.MinValue }
	public enum MotionEventActions { Down = 0, Up = 1, Move = 2, Cancel = 3 }
	public enum KeyEventActions { Down = 0, Up = 1 }
	public enum Keycode { Back = 4, Del = 67, Enter = 66, Search = 84 }
	public enum SurfaceType { Normal = 0, PushBuffers = 3 }

	public class MotionEvent : Java.Lang.Object
	{
		public MotionEvent(MotionEventActions action) { Action = action; }
		public MotionEventActions Action { get; }
	}

	public class KeyEvent : Java.Lang.Object
	{
		public KeyEvent(KeyEventActions action) { Action = action; }
		public KeyEventActions Action { get; }
	}

	public class ContextThemeWrapper : ContextWrapper
	{
		public ContextThemeWrapper(Context @base) : base(@base) { }
	}

	/// <summary>A plain view: id, tag, visibility, enabled, click and touch/key listeners.</summary>
	public class View : Java.Lang.Object
	{
		IOnTouchListener _touch;
		IOnKeyListener _key;

		protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
		public View(Context context) : this(context, null) { }
		public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
		public View(Context context, IAttributeSet attrs, int defStyle)
		{
			Context = context;
			if (attrs == null) return;
			Id = ActivityHost.ResolveId(attrs.GetAttributeValue("id"));
			var v = attrs.GetAttributeValue("visibility");
			if (v != null) Visibility = v == "gone" ? ViewStates.Gone : v == "invisible" ? ViewStates.Invisible : ViewStates.Visible;
			if (attrs.GetAttributeValue("enabled") == "false") Enabled = false;
			var tag = attrs.GetAttributeValue("tag");
			if (tag != null) Tag = new Java.Lang.String(tag);
			ContentDescription = attrs.GetAttributeValue("contentDescription");
			OnClickMethod = attrs.GetAttributeValue("onClick");
			LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.Parse(attrs.GetAttributeValue("layout_width")), ViewGroup.LayoutParams.Parse(attrs.GetAttributeValue("layout_height")));
			BackgroundResource = ActivityHost.ResolveReference(attrs.GetAttributeValue("background"));
		}

		public Context Context { get; }
		public Resources Resources { get { return Context != null ? Context.Resources : Resources.System; } }
		public int Id { get; set; }
		internal int? ItemViewType;
		public Java.Lang.Object Tag { get; set; }
		public virtual ViewStates Visibility { get; set; }
		public virtual bool Enabled { get; set; } = true;
		public bool Selected { get; set; }
		public string ContentDescription { get; set; }
		/// <summary>The android:onClick method name, called on the context when clicked.</summary>
		public string OnClickMethod { get; set; }
		public int BackgroundResource { get; private set; }
		public ViewGroup.LayoutParams LayoutParameters { get; set; }
		public ViewGroup Parent { get; internal set; }
		public int Width { get; set; }
		public int Height { get; set; }
		public IBinder WindowToken { get { return new Android.OS.Binder(); } }

		public event EventHandler Click;

		public void SetBackgroundResource(int resid) { BackgroundResource = resid; }
		public void SetOnTouchListener(IOnTouchListener l) { _touch = l; }
		public void SetOnKeyListener(IOnKeyListener l) { _key = l; }
		/// <summary>
		/// Does nothing in this stub, unlike Android, which schedules a new layout pass for this
		/// view and its parents.
		/// </summary>
		public void RequestLayout() { }
		public bool Post(Action action) { ActivityHost.Post(action); return true; }
		/// <summary>
		/// Ignores both sizes in this stub; Android stores them as the view's measured width and
		/// height.
		/// </summary>
		protected void SetMeasuredDimension(int measuredWidth, int measuredHeight) { }
		protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec) { }
		protected virtual void OnDraw(Canvas canvas) { }
		public virtual bool OnTouchEvent(MotionEvent e) { return false; }

		/// <summary>A tap: the touch listener (down, up), then the click handlers unless the touch was consumed.</summary>
		public virtual bool PerformClick()
		{
			if (!Enabled) return false;
			// Android's performClick sends no touch events; this stub runs the touch listener with
			// a down and an up, and skips the click when both are consumed.
			if (_touch != null)
			{
				bool down = _touch.OnTouch(this, new MotionEvent(MotionEventActions.Down));
				bool up = _touch.OnTouch(this, new MotionEvent(MotionEventActions.Up));
				if (down && up) return true;
			}
			OnTouchEvent(new MotionEvent(MotionEventActions.Up));
			return CallClick();
		}

		protected bool CallClick()
		{
			if (OnClickMethod != null)
			{
				var m = Context.GetType().GetMethods().FirstOrDefault(x => x.Name == OnClickMethod || x.GetCustomAttributes<Java.Interop.ExportAttribute>().Any(a => a.Name == OnClickMethod));
				if (m == null) throw new InvalidOperationException("Could not find method " + OnClickMethod + " in " + Context.GetType().Name);
				m.Invoke(Context, new object[] { this });
			}
			var h = Click;
			if (h != null) h(this, EventArgs.Empty);
			return h != null || OnClickMethod != null;
		}

		/// <summary>A key press (down and up) to the key listener.</summary>
		public bool DispatchKey(Keycode code)
		{
			if (_key == null) return false;
			bool handled = _key.OnKey(this, code, new KeyEvent(KeyEventActions.Down));
			_key.OnKey(this, code, new KeyEvent(KeyEventActions.Up));
			return handled;
		}

		public T FindViewById<T>(int id) where T : View { return (T)FindViewById(id); }
		public View FindViewById(int id) { return id == 0 ? null : FindViewTraversal(id); }
		protected internal virtual View FindViewTraversal(int id) { return Id == id ? this : null; }

		public interface IOnTouchListener { bool OnTouch(View v, MotionEvent e); }
		public interface IOnKeyListener { bool OnKey(View v, Keycode keyCode, KeyEvent e); }

		public static class MeasureSpec
		{
			public static int MakeMeasureSpec(int size, MeasureSpecMode mode) { return (size & 0x3fffffff) | (int)mode; }
			public static int GetSize(int measureSpec) { return measureSpec & 0x3fffffff; }
		}
	}

	/// <summary>A view with children.</summary>
	public class ViewGroup : View
	{
		readonly List<View> _children = new List<View>();
		public ViewGroup(Context context) : base(context) { }
		public ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public int ChildCount { get { return _children.Count; } }
		public View GetChildAt(int index) { return index >= 0 && index < _children.Count ? _children[index] : null; }
		public IEnumerable<View> Children { get { return _children.ToList(); } }

		public virtual void AddView(View child) { AddView(child, -1); }
		public virtual void AddView(View child, int index)
		{
			if (child.Parent != null) throw new InvalidOperationException("The specified child already has a parent. You must call RemoveView() on the child's parent first.");
			child.Parent = this;
			// An index past the end appends here, unlike Android, which throws
			// IndexOutOfBoundsException for an index greater than the child count.
			if (index < 0 || index > _children.Count) _children.Add(child); else _children.Insert(index, child);
		}
		public virtual void RemoveView(View child) { if (_children.Remove(child)) child.Parent = null; }
		public virtual void RemoveAllViews() { foreach (var c in _children.ToList()) RemoveView(c); }

		protected internal override View FindViewTraversal(int id)
		{
			if (Id == id) return this;
			foreach (var c in _children)
			{
				var v = c.FindViewTraversal(id);
				if (v != null) return v;
			}
			return null;
		}

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1, WrapContent = -2;
			public LayoutParams(int width, int height) { Width = width; Height = height; }
			public int Width { get; set; }
			public int Height { get; set; }
			internal static int Parse(string v)
			{
				// A missing size gives MatchParent here, where Android throws for a missing
				// layout_width or layout_height; "10dp" keeps only its digits, giving 10 with no
				// density conversion.
				if (v == null || v == "match_parent" || v == "fill_parent") return MatchParent;
				if (v == "wrap_content") return WrapContent;
				int n;
				return int.TryParse(new string(v.TakeWhile(char.IsDigit).ToArray()), out n) ? n : WrapContent;
			}
		}
	}

	/// <summary>Builds views from the app's Resources/layout/NAME.axml.</summary>
	public class LayoutInflater : Java.Lang.Object
	{
		static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
		static bool _loadedReferences;

		/// <summary>Raised for each view made from a layout, once its attributes and children are in place (bindings hook here).</summary>
		public static event Action<View, IAttributeSet> ViewInflated;

		protected LayoutInflater(Context context) { Context = context; }
		public Context Context { get; }

		public static LayoutInflater From(Context context) { return new LayoutInflater(context); }

		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }

		public virtual View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			var doc = XDocument.Load(ActivityHost.LayoutFile(resource));
			var top = doc.Root;
			if (top.Name.LocalName == "merge")
			{
				if (root == null || !attachToRoot) throw new InvalidOperationException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
				foreach (var e in top.Elements()) InflateInto(e, root);
				return root;
			}
			var view = CreateTree(top);
			if (root != null && attachToRoot) { root.AddView(view); return root; }
			return view;
		}

		void InflateInto(XElement e, ViewGroup parent)
		{
			if (e.Name.LocalName == "include")
			{
				var layout = (string)e.Attribute("layout");
				var id = ActivityHost.ResolveReference(layout);
				int before = parent.ChildCount;
				Inflate(id, parent, true);
				var idAttr = e.Attributes().FirstOrDefault(a => a.Name.LocalName == "id");
				if (idAttr != null && parent.ChildCount == before + 1) parent.GetChildAt(before).Id = ActivityHost.ResolveId(idAttr.Value);
				return;
			}
			// Android gives focus to the parent for requestFocus; this stub drops the element.
			if (e.Name.LocalName == "requestFocus") return;
			parent.AddView(CreateTree(e));
		}

		View CreateTree(XElement e)
		{
			var attrs = new AttributeSet(e);
			var view = CreateView(e.Name.LocalName, attrs);
			var group = view as ViewGroup;
			if (group != null)
				foreach (var c in e.Elements()) InflateInto(c, group);
			var h = ViewInflated;
			if (h != null) h(view, attrs);
			return view;
		}

		/// <summary>Makes a view from an element name: a plain Android name, a full class name or Java name (any case), or Mvx.NAME.</summary>
		public virtual View CreateView(string name, IAttributeSet attrs)
		{
			var type = FindViewType(name);
			if (type == null) throw new InvalidOperationException("Binary XML: Error inflating class " + name);
			var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
			try
			{
				if (ctor != null) return (View)ctor.Invoke(new object[] { Context, attrs });
				ctor = type.GetConstructor(new[] { typeof(Context) });
				if (ctor == null) throw new InvalidOperationException("No (Context, IAttributeSet) or (Context) constructor in " + type.FullName);
				return (View)ctor.Invoke(new object[] { Context });
			}
			catch (TargetInvocationException ex) { throw ex.InnerException; }
		}

		public static Type FindViewType(string name)
		{
			Type t;
			lock (_types)
			{
				if (_types.TryGetValue(name, out t)) return t;
				if (!name.Contains("."))
				{
					var own = typeof(View).Assembly;
					t = own.GetType("Android.Widget." + name) ?? own.GetType("Android.Views." + name) ?? own.GetType("Android.Webkit." + name);
				}
				else
				{
					var full = name.StartsWith("Mvx.") ? "Cirrious.MvvmCross.Binding.Droid.Views." + name.Substring(4) : name;
					t = Search(full);
					if (t == null && !_loadedReferences) { LoadReferences(); t = Search(full); }
				}
				if (t != null && typeof(View).IsAssignableFrom(t)) _types[name] = t; else t = null;
			}
			return t;
		}

		static Type Search(string full)
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
				foreach (var t in ActivityHost.SafeTypes(a))
				{
					if (!typeof(View).IsAssignableFrom(t)) continue;
					if (string.Equals(t.FullName, full, StringComparison.OrdinalIgnoreCase)) return t;
					var reg = t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false);
					if (reg != null && string.Equals(reg.Name.Replace('/', '.'), full, StringComparison.OrdinalIgnoreCase)) return t;
				}
			return null;
		}

		static void LoadReferences()
		{
			_loadedReferences = true;
			var seen = new HashSet<string>(AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetName().Name));
			var todo = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
			while (todo.Count > 0)
				foreach (var r in todo.Dequeue().GetReferencedAssemblies())
					if (seen.Add(r.Name))
						try { todo.Enqueue(Assembly.Load(r)); } catch { }
		}
	}

	public interface ISurfaceHolderCallback
	{
		void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height);
		void SurfaceCreated(ISurfaceHolder holder);
		void SurfaceDestroyed(ISurfaceHolder holder);
	}

	public interface ISurfaceHolder
	{
		void SetType(SurfaceType type);
		void AddCallback(ISurfaceHolderCallback callback);
	}

	/// <summary>A surface that is created (callbacks told on the main thread) once a callback is added.</summary>
	public class SurfaceView : View
	{
		public SurfaceView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public ISurfaceHolder Holder { get { return _holder ?? (_holder = new SurfaceHolder()); } }
		SurfaceHolder _holder;

		class SurfaceHolder : Java.Lang.Object, ISurfaceHolder
		{
			public void SetType(SurfaceType type) { }
			/// <summary>
			/// Only SurfaceCreated is ever called here; Android follows it with SurfaceChanged and
			/// calls SurfaceDestroyed later.
			/// </summary>
			public void AddCallback(ISurfaceHolderCallback callback) { ActivityHost.Post(() => callback.SurfaceCreated(this)); }
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1 }

	public class InputMethodManager : Java.Lang.Object
	{
		/// <summary>
		/// Always reports true without hiding anything; Android returns whether a hide request was
		/// made.
		/// </summary>
		public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) { return true; }
	}
}

namespace Android.Views.Animations { public class Animation : Java.Lang.Object { } }

namespace Android.Util
{
	/// <summary>The attributes of a layout element: android: ones by local name ("id", "text"), others with their prefix ("local:MvxBind").</summary>
	public interface IAttributeSet
	{
		/// <summary>By exact name, else by the name after the prefix.</summary>
		string GetAttributeValue(string name);
	}

	public class AttributeSet : Java.Lang.Object, IAttributeSet
	{
		readonly List<KeyValuePair<string, string>> _attrs = new List<KeyValuePair<string, string>>();
		const string AndroidNs = "http://schemas.android.com/apk/res/android";

		public AttributeSet(XElement e)
		{
			foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
			{
				var ns = a.Name.NamespaceName;
				var prefix = ns == "" || ns == AndroidNs ? null : e.GetPrefixOfNamespace(a.Name.Namespace) ?? "app";
				_attrs.Add(new KeyValuePair<string, string>(prefix == null ? a.Name.LocalName : prefix + ":" + a.Name.LocalName, a.Value));
			}
		}

		public string GetAttributeValue(string name)
		{
			foreach (var kv in _attrs) if (kv.Key == name) return kv.Value;
			foreach (var kv in _attrs) if (kv.Key.Substring(kv.Key.IndexOf(':') + 1) == name) return kv.Value;
			return null;
		}
	}

	public static class Log
	{
		/// <summary>Where log lines go; none by default.</summary>
		public static System.IO.TextWriter Writer { get; set; }
		/// <summary>
		/// Returns 0 instead of the byte count Android returns, and writes nowhere unless Writer is
		/// set.
		/// </summary>
		static int Write(string level, string tag, string msg) { var w = Writer; if (w != null) w.WriteLine(level + "/" + tag + ": " + msg); return 0; }
		public static int Error(string tag, string msg) { return Write("E", tag, msg); }
		public static int Info(string tag, string msg) { return Write("I", tag, msg); }
	}
}
