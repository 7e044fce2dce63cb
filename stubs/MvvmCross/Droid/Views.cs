// Stand-in for MvvmCross 3 Android binding (Cirrious.MvvmCross.Binding.Droid): binding inflation and the list, image, grid and radio-group views.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;

namespace Cirrious.MvvmCross.Binding.BindingContext
{
	/// <summary>Inflates layouts for a binding context.</summary>
	public interface IMvxLayoutInflater
	{
		View Inflate(int resource, ViewGroup root);
		View Inflate(int resource, ViewGroup root, bool attachToRoot);
	}
}

namespace Cirrious.MvvmCross.Binding.Droid
{
	/// <summary>Binds each view made from a layout that carries local:MvxBind, in the binding context inflating it (or its activity's).</summary>
	public static class MvxAndroidBindingBuilder
	{
		static bool _installed;

		public static void EnsureInstalled()
		{
			if (_installed) return;
			_installed = true;
			LayoutInflater.ViewInflated += (view, attrs) =>
			{
				var text = attrs.GetAttributeValue("local:MvxBind") ?? attrs.GetAttributeValue("MvxBind");
				if (string.IsNullOrWhiteSpace(text)) return;
				IMvxBindingContext context = MvxAndroidBindingContext.Current;
				if (context == null && view.Context is IMvxBindingContextOwner owner) context = owner.BindingContext;
				if (context == null) return;
				context.Bind(view, text);
			};
		}

		/// <summary>The item template of local:MvxItemTemplate ("@layout/name"), 0 if none.</summary>
		public static int ReadItemTemplateId(IAttributeSet attrs)
		{
			return attrs == null ? 0 : ActivityHost.ResolveReference(attrs.GetAttributeValue("local:MvxItemTemplate") ?? attrs.GetAttributeValue("MvxItemTemplate"));
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Droid.Binders
{
	/// <summary>The layout inflater of a binding context: inflates with that context current, so local:MvxBind binds to it.</summary>
	public class MvxLayoutInflater : Cirrious.MvvmCross.Binding.BindingContext.IMvxLayoutInflater
	{
		readonly Context _context;
		internal MvxAndroidBindingContext Owner;
		public MvxLayoutInflater(Context context) { _context = context; }
		public View Inflate(int resource, ViewGroup root) { return Inflate(resource, root, root != null); }
		public View Inflate(int resource, ViewGroup root, bool attachToRoot)
		{
			if (Owner == null) return LayoutInflater.From(_context).Inflate(resource, root, attachToRoot);
			return Owner.BindingInflate(resource, root, attachToRoot);
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Droid.BindingContext
{
	public interface IMvxAndroidBindingContext : IMvxBindingContext
	{
		IMvxLayoutInflater LayoutInflater { get; }
	}

	public class MvxAndroidBindingContext : MvxBindingContext, IMvxAndroidBindingContext
	{
		static readonly Stack<MvxAndroidBindingContext> _current = new Stack<MvxAndroidBindingContext>();
		readonly Context _context;

		public MvxAndroidBindingContext(Context context, IMvxLayoutInflater layoutInflater, object dataContext = null) : base(dataContext)
		{
			MvxAndroidBindingBuilder.EnsureInstalled();
			_context = context;
			var own = new Binders.MvxLayoutInflater(context) { Owner = this };
			LayoutInflater = layoutInflater ?? own;
		}

		/// <summary>The binding context that is inflating now, if any.</summary>
		public static MvxAndroidBindingContext Current { get { return _current.Count > 0 ? _current.Peek() : null; } }
		public IMvxLayoutInflater LayoutInflater { get; }

		/// <summary>Inflates a layout whose local:MvxBind attributes bind to this context.</summary>
		public View BindingInflate(int resourceId, ViewGroup root, bool attachToRoot)
		{
			using (MakeCurrent()) return Android.Views.LayoutInflater.From(_context).Inflate(resourceId, root, attachToRoot);
		}

		/// <summary>Makes this the inflating context until disposed.</summary>
		public IDisposable MakeCurrent()
		{
			_current.Push(this);
			return new Popper();
		}

		class Popper : IDisposable { public void Dispose() { _current.Pop(); } }

		/// <summary>Drops the bindings of views under a root (a layout being replaced).</summary>
		public void ClearBindingsUnder(View root)
		{
			ClearBindings(t => { for (var v = t as View; v != null; v = v.Parent) if (v == root) return true; return false; });
		}
	}
}

namespace Cirrious.MvvmCross.Binding.Droid.Views
{
	public interface IMvxListItemView
	{
		int TemplateId { get; }
		object DataContext { get; set; }
	}

	public interface IMvxAdapter : IListAdapter
	{
		int ItemTemplateId { get; set; }
		IEnumerable ItemsSource { get; set; }
		object GetRawItem(int position);
	}

	/// <summary>Items of ItemsSource shown through the item template, each row bound to its item.</summary>
	public class MvxAdapter : BaseAdapter, IMvxAdapter
	{
		IEnumerable _itemsSource;

		public MvxAdapter(Context context) : this(context, MvxAndroidBindingContext.Current ?? new MvxAndroidBindingContext(context, null)) { }
		public MvxAdapter(Context context, IMvxAndroidBindingContext bindingContext) { Context = context; BindingContext = bindingContext; }

		public Context Context { get; }
		public IMvxAndroidBindingContext BindingContext { get; }
		public int ItemTemplateId { get; set; }

		public IEnumerable ItemsSource { get { return _itemsSource; } set { SetItemsSource(value); } }

		protected virtual void SetItemsSource(IEnumerable value)
		{
			if (_itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
			_itemsSource = value;
			if (value is INotifyCollectionChanged now) now.CollectionChanged += OnCollectionChanged;
			NotifyDataSetChanged();
		}

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { ActivityHost.RunOnUiThread(NotifyDataSetChanged); }

		public override int Count { get { return _itemsSource == null ? 0 : _itemsSource.Cast<object>().Count(); } }
		public virtual object GetRawItem(int position) { return _itemsSource == null ? null : _itemsSource.Cast<object>().ElementAtOrDefault(position); }
		public override View GetView(int position, View convertView, ViewGroup parent) { return GetBindableView(convertView, GetRawItem(position)); }

		protected virtual View GetBindableView(View convertView, object dataContext) { return GetBindableView(convertView, dataContext, ItemTemplateId); }

		protected virtual View GetBindableView(View convertView, object dataContext, int templateId)
		{
			var existing = convertView as IMvxListItemView;
			if (existing != null && existing.TemplateId == templateId)
			{
				existing.DataContext = dataContext;
				return convertView;
			}
			return CreateBindableView(dataContext, templateId) as View;
		}

		protected virtual IMvxListItemView CreateBindableView(object dataContext, int templateId)
		{
			return new MvxListItemView(Context, BindingContext.LayoutInflater, dataContext, templateId);
		}
	}

	/// <summary>One row: the item template inflated inside, bound to the row's item.</summary>
	public class MvxListItemView : FrameLayout, IMvxListItemView, ICheckable, IMvxBindingContextOwner
	{
		bool _checked;

		public MvxListItemView(Context context, IMvxLayoutInflater layoutInflater, object dataContext, int templateId) : base(context)
		{
			TemplateId = templateId;
			var bindingContext = new MvxAndroidBindingContext(context, layoutInflater, dataContext);
			BindingContext = bindingContext;
			if (templateId != 0)
			{
				bindingContext.BindingInflate(templateId, this, true);
				Content = GetChildAt(0);
			}
			if (Content is CompoundButton button) button.CheckedChange += (s, e) => CheckedChange?.Invoke(this, EventArgs.Empty);
		}

		public int TemplateId { get; }
		public View Content { get; }
		public IMvxBindingContext BindingContext { get; set; }
		public object DataContext { get { return BindingContext.DataContext; } set { BindingContext.DataContext = value; } }
		/// <summary>Raised when the checked state of the row (or of its checkable content) changes.</summary>
		public event EventHandler CheckedChange;

		public bool Checked
		{
			get { return Content is ICheckable c ? c.Checked : _checked; }
			set
			{
				if (Content is ICheckable c) { c.Checked = value; return; }
				if (_checked == value) return;
				_checked = value;
				CheckedChange?.Invoke(this, EventArgs.Empty);
			}
		}

		public void Toggle() { Checked = !Checked; }

		/// <summary>A tap on the row taps its content, then runs the row's own click handlers.</summary>
		public override bool PerformClick()
		{
			if (!Enabled) return false;
			bool handled = Content != null && Content.PerformClick();
			return CallClick() || handled;
		}
	}

	public class MvxListView : ListView
	{
		public MvxListView(Context context, IAttributeSet attrs) : this(context, attrs, new MvxAdapter(context)) { }

		public MvxListView(Context context, IAttributeSet attrs, IMvxAdapter adapter) : base(context, attrs)
		{
			adapter.ItemTemplateId = Binding.Droid.MvxAndroidBindingBuilder.ReadItemTemplateId(attrs);
			Adapter = adapter;
		}

		public new IMvxAdapter Adapter { get { return base.Adapter as IMvxAdapter; } set { base.Adapter = value; } }
		public IEnumerable ItemsSource { get { return Adapter.ItemsSource; } set { Adapter.ItemsSource = value; } }
		public new ICommand ItemClick { get; set; }

		/// <summary>Runs ItemClick with the item, else taps the item's row.</summary>
		public override bool PerformItemClick(View view, int position, long id)
		{
			var item = Adapter.GetRawItem(position);
			// When ItemClick is null, this stub also clicks the row view itself, which the
			// MvvmCross list does not do. It also returns true even if CanExecute refuses the
			// item.
			if (ItemClick != null) { if (ItemClick.CanExecute(item)) ItemClick.Execute(item); return true; }
			var row = GetItemView(position);
			return row != null && row.PerformClick() || base.PerformItemClick(view, position, id);
		}
	}

	/// <summary>On this device a grid lays its items out as a list does.</summary>
	public class MvxGridView : MvxListView
	{
		/// <summary>
		/// Derives from MvxListView, so the layout is a single column, unlike MvvmCross, whose
		/// MvxGridView derives from Android's GridView and lays its items out in a grid.
		/// </summary>
		public MvxGridView(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	/// <summary>An image from a URL (kept, not downloaded).</summary>
	public class MvxImageView : ImageView
	{
		public MvxImageView(Context context) : base(context) { }
		public MvxImageView(Context context, IAttributeSet attrs) : base(context, attrs) { }
		/// <summary>
		/// Setting ImageUrl only stores the string and leaves the drawable unchanged, unlike
		/// MvvmCross, whose MvxImageView loads the image at that URL into the view.
		/// </summary>
		public string ImageUrl { get; set; }
	}

	/// <summary>One row per item of ItemsSource (item template); checking a row makes its item the SelectedItem.</summary>
	public class MvxRadioGroup : RadioGroup
	{
		readonly IMvxAndroidBindingContext _bindingContext;
		IEnumerable _itemsSource;
		object _selectedItem;

		public MvxRadioGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_bindingContext = MvxAndroidBindingContext.Current ?? new MvxAndroidBindingContext(context, null);
			ItemTemplateId = Binding.Droid.MvxAndroidBindingBuilder.ReadItemTemplateId(attrs);
		}

		public int ItemTemplateId { get; set; }

		public IEnumerable ItemsSource
		{
			get { return _itemsSource; }
			set
			{
				if (_itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= OnCollectionChanged;
				_itemsSource = value;
				if (value is INotifyCollectionChanged now) now.CollectionChanged += OnCollectionChanged;
				Rebuild();
			}
		}

		public object SelectedItem
		{
			get { return _selectedItem; }
			set
			{
				if (Equals(_selectedItem, value)) return;
				_selectedItem = value;
				foreach (var row in Children.OfType<MvxListItemView>()) row.Checked = Equals(row.DataContext, value);
				SelectedItemChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		public event EventHandler SelectedItemChanged;

		void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { ActivityHost.RunOnUiThread(Rebuild); }

		void Rebuild()
		{
			RemoveAllViews();
			if (_itemsSource == null) return;
			foreach (var item in _itemsSource)
			{
				var row = new MvxListItemView(Context, _bindingContext.LayoutInflater, item, ItemTemplateId);
				row.Checked = _selectedItem != null && Equals(item, _selectedItem);
				row.CheckedChange += OnRowChecked;
				AddView(row);
			}
		}

		void OnRowChecked(object sender, EventArgs e)
		{
			var row = (MvxListItemView)sender;
			if (!row.Checked) return;
			foreach (var other in Children.OfType<MvxListItemView>().Where(r => r != row)) other.Checked = false;
			SelectedItem = row.DataContext;
		}
	}
}
