// Stands in for the Android Support Library v4 (Xamarin.Android.Support.v4): ViewPager, PagerAdapter, SwipeRefreshLayout.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;

namespace Android.Support.V4.View
{
	public abstract class PagerAdapter : Java.Lang.Object
	{
		public abstract int Count { get; }
		public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);
		public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) { throw new NotSupportedException("Required method instantiateItem was not overridden"); }
		public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) { throw new NotSupportedException("Required method destroyItem was not overridden"); }
	}

	/// <summary>Pages side by side: every page is made when the adapter is set; CurrentItem picks the one on screen.</summary>
	public class ViewPager : ViewGroup
	{
		PagerAdapter _adapter;
		readonly List<Java.Lang.Object> _pages = new List<Java.Lang.Object>();
		int _current;

		public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public PagerAdapter Adapter
		{
			get { return _adapter; }
			set
			{
				if (_adapter != null) for (int i = 0; i < _pages.Count; i++) _adapter.DestroyItem(this, i, _pages[i]);
				_pages.Clear();
				_adapter = value;
				_current = 0;
				// The real ViewPager creates pages lazily around the current one and destroys
				// those out of range.
				if (value != null) for (int i = 0; i < value.Count; i++) _pages.Add(value.InstantiateItem(this, i));
			}
		}

		public int CurrentItem
		{
			get { return _current; }
			set
			{
				// Out-of-range values are ignored here, whereas the real ViewPager clamps them to
				// the first or last page and selects it.
				if (_adapter == null || value < 0 || value >= _adapter.Count || value == _current) return;
				_current = value;
				PageSelected?.Invoke(this, new PageSelectedEventArgs(value));
			}
		}

		public event EventHandler<PageSelectedEventArgs> PageSelected;

		public class PageSelectedEventArgs : EventArgs
		{
			public PageSelectedEventArgs(int position) { Position = position; }
			public int Position { get; }
		}
	}
}

namespace Android.Support.V4.Widget
{
	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
		public bool Refreshing { get; set; }
		public void SetColorScheme(int colorRes1, int colorRes2, int colorRes3, int colorRes4) { }
		public event EventHandler Refresh;
		/// <summary>A pull down by the user.</summary>
		public void PullToRefresh()
		{
			if (!Enabled) return;
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}
	}
}

namespace Android.Support.V4.Content { public class ContextCompat : Java.Lang.Object { } }
