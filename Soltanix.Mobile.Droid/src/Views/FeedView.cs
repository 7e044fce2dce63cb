/*
 * Portrait feed activity that shows the FeedView layout with a pull-to-refresh list bound to
 * FeedViewModel, and keeps the rate-my-app prompt registered only while the screen is in the
 * foreground.
 */
using System;
using Android.Content.PM;
using Android.Widget;
using Soltanix.Mobile.Core.ViewModels;
using Android.Support.V4.Widget;
using Soltanix.Mobile.Droid.Controls;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.App;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Common.Core.Services;
using Android.OS;
using Cirrious.CrossCore;

namespace Soltanix.Mobile.Droid.Views
{
	[Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
	public class FeedView : SoltanixBaseView<FeedViewModel> 
	{
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			// The layout is set here, after the view model exists, so the lookups below find its
			// views.
			this.SetContentView(Resource.Layout.FeedView);
			var swipeLayout = FindViewById<SwipeRefreshLayout>(Resource.Id.swipe_container);
			swipeLayout.SetColorScheme(Resource.Color.controls_blue, Resource.Color.controls_red, Resource.Color.controls_yellow, Resource.Color.controls_green);
			// Refreshing is cleared after LoadData, also when it fails; a failed reload keeps the
			// list shown before it.
			swipeLayout.Refresh += async (sender, e) => {
				try {
					await ViewModel.LoadData();
				} catch (Exception) {
				}
				swipeLayout.Refreshing = false;
			};

			FindViewById<CustomListView>(Resource.Id.feed_view_list).ViewModelContext = ViewModel;
		}

		protected override void OnResume()
		{
			base.OnResume();
			// Paired with UnregisterRateMyApp in OnPause, so each resume registers once and each
			// pause undoes it.
			Mvx.Resolve<IRateMyAppService>().RegisterRateMyApp();
		}

		protected override void OnPause()
		{
			base.OnPause();
			Mvx.Resolve<IRateMyAppService>().UnregisterRateMyApp();
		}
	}
}
