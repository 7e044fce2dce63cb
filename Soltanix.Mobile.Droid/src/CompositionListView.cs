/*
 * Shows the composition list and, when it runs inside a UserProfileView, drives that list from the
 * profile's view model instead. In that case the list's ViewModelContext, the loading and
 * refreshing panels and the swipe-to-refresh gesture all follow the parent's state. On its own,
 * the screen keeps its own model and swipe refresh is turned off.
 */
using Android.App;
using Android.Content.PM;
using Android.Support.V4.Widget;
using Android.Views;
using Android.Widget;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Droid.Controls;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CompositionListView : SoltanixBaseView<CompositionListViewModel>
    {
        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Parent is the hosting activity when this screen is embedded, and only then is there
            // a profile model to borrow.
            if (this.Parent is UserProfileView)
            {
                var userProfileVM = (this.Parent as UserProfileView).ViewModel;

                var customListView = this.FindViewById<CustomListView>(Resource.Id.Compositions);

                customListView.ViewModelContext = userProfileVM;

                var moreDataPanel = FindViewById<RelativeLayout>(Resource.Id.moreDataPanel);
                var refreshDataPanel = FindViewById<RelativeLayout>(Resource.Id.refreshDataPanel);

                // The property names are matched as literal strings, so renaming
                // IsLoadingMoreItems or IsRefreshingItems in the view model silently stops the
                // panels from toggling. Gone rather than Invisible also frees the panel's space in
                // the layout.
                userProfileVM.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "IsLoadingMoreItems")
                    {
                        if (userProfileVM.IsLoadingMoreItems)
                        {
                            moreDataPanel.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            moreDataPanel.Visibility = ViewStates.Gone;
                        }
                    }
                    else if (e.PropertyName == "IsRefreshingItems")
                    {
                        if (userProfileVM.IsRefreshingItems)
                        {
                            refreshDataPanel.Visibility = ViewStates.Visible;
                        }
                        else
                        {
                            refreshDataPanel.Visibility = ViewStates.Gone;
                        }
                    }
                };


                var swipeLayout = this.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeLayout);
                swipeLayout.SetColorScheme(
                    Resource.Color.main_black, 
                    Resource.Color.main_red, 
                    Resource.Color.main_gray, 
                    Resource.Color.main_yellowop);
                // The spinner is cleared only after RefreshComposition finishes, so it stays
                // visible for the whole reload.
                swipeLayout.Refresh += async (sender, e) =>
                {
                    await userProfileVM.RefreshComposition();
                    swipeLayout.Refreshing = false;
                };
            }
            else
            {
                var swipeLayout = this.FindViewById<SwipeRefreshLayout>(Resource.Id.swipeLayout);
                // Without the profile model there is nothing to refresh, so the gesture is
                // disabled.
                swipeLayout.Enabled = false;
            }
        }
    }
}
