/*
 * List view that loads more data when scrolling stops at the bottom of the list. It uses
 * CustomAdapter for its rows and registers itself as its own scroll listener. When the scroll
 * state becomes idle with the last item visible, it asks ViewModelContext to load more, provided
 * that context is a feed or user-profile view model that is not already loading.
 */
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text.Method;
using Android.Text.Style;
using Android.Text;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore;
using Common.Core.Messenger;

namespace Soltanix.Mobile.Droid.Controls
{
    /// <summary>
    /// Register gives the class the Java name that layout XML refers to.
    /// </summary>
    [Register("soltanix.mobile.droid.controls.customListView")]
    public class CustomListView
            : MvxListView, AbsListView.IOnScrollListener
    {
        public CustomListView(Context context, IAttributeSet attrs)
            : base(context, attrs, new CustomAdapter(context))
        {
            // With a threshold of 0 the load starts only once the very last item is visible; a
            // threshold of n starts it n items earlier.
            visibleThreshold = 0;

            SetOnScrollListener(this);
        }
        private int visibleThreshold { get; set; }

        /// <summary>
        /// Assigned from outside; while it is null or of any other type, scrolling to the end loads
        /// nothing.
        /// </summary>
        public object ViewModelContext { get; set; }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
        }

        public async void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {
            // For example, with 20 items and a threshold of 0, the test passes once
            // LastVisiblePosition reaches 19.
            if (scrollState == ScrollState.Idle && (view.LastVisiblePosition >= view.Count - 1 - visibleThreshold))
            {
                if (this.ViewModelContext is FeedViewModel)
                {
                    var vm = this.ViewModelContext as FeedViewModel;

                    if (!vm.IsLoadingMoreItems)
                    {
                        // Moves the selection to the last visible row before new feed items are
                        // loaded.
                        this.SetSelection(view.LastVisiblePosition);
                        await vm.LoadMoreData();
                    }
                }
                else if (this.ViewModelContext is UserProfileViewModel)
                {
                    var vm = this.ViewModelContext as UserProfileViewModel;

                    if (!vm.IsLoadingMoreItems)
                    {
                        await vm.LoadMoreData();
                    }
                }
            }
        }
    }
}
