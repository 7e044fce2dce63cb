/*
 * Tabbed user profile activity with three tabs: clips, followers and following. Each tab shows a
 * count bound from the view model above a fixed label, and hosts its own child view model's
 * activity. All three count bindings go into one binding set, which is applied once after the tabs
 * are built. The header is shown only when the activity runs on its own rather than inside a
 * parent activity. While the screen is in front, it registers the rate-my-app service. When Google
 * Play services are present, it also passes resume and pause on to the Adjust SDK.
 */
using System.Linq.Expressions;
using Android.App;
using Android.Content.PM;
using Android.Gms.Common;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Com.Adjust.Sdk;
using Common.Droid.Views;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
    [Activity(
        ScreenOrientation = ScreenOrientation.Portrait, 
        Label = "soltanix")]
    public class UserProfileView : BaseTabbedView<UserProfileViewModel>
    {
        private const string Clips = "clips";
        private const string Followers = "followers";
        private const string Following = "following";

        private Cirrious.MvvmCross.Plugins.Messenger.MvxSubscriptionToken _tokenRateMyApp;
        private Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger _messenger;

        public UserProfileView()
        {
        }

        /// <summary>
        /// Resolved from the Mvx container on first read and then kept in _messenger.
        /// </summary>
        private Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger Messenger 
        {
            get {
                if (_messenger == null)
                {
                    _messenger = Cirrious.CrossCore.Mvx.Resolve<Cirrious.MvvmCross.Plugins.Messenger.IMvxMessenger>();
                }
                return _messenger;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            
            SetContentView(Resource.Layout.UserProfileView);

            var bindings = this.CreateBindingSet<UserProfileView, UserProfileViewModel>();

            // Parent is set when this activity is embedded in another, for example as a tab; only
            // a standalone profile shows its header.
            if (Parent == null)
            {
                var layoutHeader = FindViewById<LinearLayout>(Resource.Id.layout_header);
                layoutHeader.Visibility = ViewStates.Visible;
            }

            var tabSpec = TabHost.NewTabSpec(Clips);
            var inflatedLayout = LayoutInflater.Inflate(Resource.Layout._topButtonTemplate, null);
            var txtUpper = inflatedLayout.FindViewById<TextView>(Resource.Id._topButtonTemplate_txtUpper);
            // WithFallback shows "0" whenever the bound count cannot be resolved.
            bindings.Bind(txtUpper).For(b => b.Text).To( vm => vm.ActualCompositionCount).WithFallback("0");
            var txtLower = inflatedLayout.FindViewById<TextView>(Resource.Id._topButtonTemplate_txtLower);
            txtLower.Text = CoreResources.UserProfileClips;
            tabSpec.SetIndicator(inflatedLayout );
            tabSpec.SetContent(CreateIntentFor(ViewModel.CompositionsViewModel));
            TabHost.AddTab(tabSpec);

            tabSpec = TabHost.NewTabSpec(Followers);
            inflatedLayout = LayoutInflater.Inflate(Resource.Layout._topButtonTemplate, null);
            txtUpper = inflatedLayout.FindViewById<TextView>(Resource.Id._topButtonTemplate_txtUpper);
            bindings.Bind(txtUpper).For(b => b.Text).To( vm => vm.FollowerCount).WithFallback("0");
            txtLower = inflatedLayout.FindViewById<TextView>(Resource.Id._topButtonTemplate_txtLower);
            txtLower.Text = CoreResources.UserProfileFollowers;
            tabSpec.SetIndicator(inflatedLayout );
            tabSpec.SetContent(CreateIntentFor(ViewModel.FollowerViewModel));
            TabHost.AddTab(tabSpec);

            tabSpec = TabHost.NewTabSpec(Following);
            inflatedLayout = LayoutInflater.Inflate(Resource.Layout._topButtonTemplate, null);
            txtUpper = inflatedLayout.FindViewById<TextView>(Resource.Id._topButtonTemplate_txtUpper);
            bindings.Bind(txtUpper).For(b => b.Text).To( vm => vm.FollowingCount).WithFallback("0");
            txtLower = inflatedLayout.FindViewById<TextView>(Resource.Id._topButtonTemplate_txtLower);
            txtLower.Text = CoreResources.UserProfileFollowings;
            tabSpec.SetIndicator(inflatedLayout );
            tabSpec.SetContent(CreateIntentFor(ViewModel.FollowingViewModel));
            TabHost.AddTab(tabSpec);

            // None of the three bindings take effect until Apply runs, so it has to follow every
            // Bind call.
            bindings.Apply();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Paired with the unregister call in OnPause, so the service is registered only while
            // this screen is in the foreground.
            Mvx.Resolve<IRateMyAppService>().RegisterRateMyApp();

            if (GooglePlayServicesAvailable())
            {
                Adjust.OnResume(this);
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
            Mvx.Resolve<IRateMyAppService>().UnregisterRateMyApp();

            if (GooglePlayServicesAvailable())
            {
                Adjust.OnPause();
            }
        }

        private bool GooglePlayServicesAvailable()
        {
            // Any result other than Success, such as a missing or outdated install, counts as
            // unavailable, and the Adjust call is then skipped.
            int resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this);
            if (resultCode != ConnectionResult.Success)
            {
                return false;
            }

            return true;
        }
    }
}
