/*
 * Runs a portrait search screen with two tabs, clips and users. Each tab shows the activity for
 * one of the view model's child view models. Pressing Enter in the search box runs the view
 * model's search command. A bundled video clip plays whenever the bound SantaVisible value becomes
 * true, and when the clip ends the handler sets it back to false. videoView and searchText are
 * assigned in OnViewModelSet and used later by the SantaVisible setter and OnKey. Adjust session
 * tracking is paired across OnResume and OnPause, but only while Google Play Services reports
 * success.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.ViewModels;
using Com.Adjust.Sdk;
using Common.Droid.Views;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid
{
    [Activity(Label = "soltanix",ScreenOrientation = ScreenOrientation.Portrait)]
    public class SearchView : BaseTabbedView<SearchViewModel>, View.IOnKeyListener
    {
        /// <summary>
        /// Tags passed to NewTabSpec to identify each tab in the TabHost, so the two values must
        /// differ.
        /// </summary>
        private const string Clips = "clips";
        private const string Users = "users";
        public VideoView videoView;
        private EditText searchText;

        /// <summary>
        /// The getter always returns true; the setter starts the clip when the bound value is true.
        /// </summary>
        public bool SantaVisible
        {
            get { return true; }
            set
            {
                // The null check covers any assignment made before OnViewModelSet has found the
                // video view.
                if (videoView != null)
                {
                    if (value == true)
                    {
                        videoView.Start();
                    }
                }

            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // The layout is set here, after the view model, because the tabs below need ViewModel.
            this.SetContentView(Resource.Layout.SearchView);

            var bindingSet = this.CreateBindingSet<SearchView, SearchViewModel>();
            searchText = this.FindViewById<EditText>(Resource.Id.Search);

            searchText.SetOnKeyListener(this);

            // Each tab hosts the activity for its own child view model, built with
            // CreateIntentFor.
            TabHost.TabSpec spec = TabHost.NewTabSpec(Clips);
            // Both tabs inflate a separate copy of the same indicator layout, because one inflated
            // view cannot be used as two tabs' indicators.
            View tabIndicator = LayoutInflater.Inflate(Resource.Layout.list_tab_style, null);
            TextView itemText = tabIndicator.FindViewById<TextView>(Resource.Id.tabText);
            itemText.Text = CoreResources.SerachResultType_Composition;
            spec.SetIndicator(tabIndicator);
            spec.SetContent(this.CreateIntentFor(ViewModel.CompositionsViewModel));
            TabHost.AddTab(spec);

            spec = TabHost.NewTabSpec(Users);
            tabIndicator = LayoutInflater.Inflate(Resource.Layout.list_tab_style, null);
            itemText = tabIndicator.FindViewById<TextView>(Resource.Id.tabText);
            itemText.Text = CoreResources.SerachResultType_User;
            spec.SetIndicator(tabIndicator);
            spec.SetContent(this.CreateIntentFor(ViewModel.UserListViewModel));
            TabHost.AddTab(spec);


            videoView = FindViewById<VideoView>(Resource.Id.santa_gol);
            // Builds an android.resource URI from the package name and the raw resource's integer
            // id, the form that Uri.Parse and SetVideoURI accept for bundled media.
            String animationVideoPath = "android.resource://" + ApplicationContext.PackageName + "/" + Resource.Raw.animatedcomposition;
            
            videoView.SetVideoURI(Android.Net.Uri.Parse(animationVideoPath));
            // At clip end SantaVisible goes false in the view model, so the clip can be started
            // again by setting it true.
            videoView.Completion += this.OnVideoViewCompletion;

            // The binding is applied only after videoView and its Completion handler are set up,
            // so the first pushed value can already start the clip.
            bindingSet.Bind(this).For(thisView => thisView.SantaVisible).To(vm => vm.SantaVisible);
            bindingSet.Apply();
        }


        /// <summary>
        /// Enter on key down runs the search and hides the keyboard; other keys are left to the
        /// default handling.
        /// </summary>
        public bool OnKey(View v, Keycode keyCode, KeyEvent e)
        {
            if (e.Action == KeyEventActions.Down)
            {
                switch (keyCode)
                {
                    case Keycode.Enter:
                        ViewModel.SearchCommand.Execute(null);

                        var inputMethodManager = (InputMethodManager)this.ApplicationContext.GetSystemService(Context.InputMethodService);
                        inputMethodManager.HideSoftInputFromWindow(searchText.WindowToken, HideSoftInputFlags.None);

                        // Returning true consumes the Enter key-down, so the EditText does not
                        // handle Enter as well. The matching key-up falls through and returns
                        // false.
                        return true;
                }
            }
            return false;
        }

        private void OnVideoViewCompletion(object sender, EventArgs e)
        {
            ViewModel.SantaVisible = false;
        }

        protected override void OnResume()
        {
            base.OnResume();

            // Availability is checked again on each call, so the Adjust resume and pause calls
            // each rely on their own check.
            if (this.GooglePlayServicesAvailable())
                Adjust.OnResume(this);
        }

        protected override void OnPause()
        {
            base.OnPause();

            if (this.GooglePlayServicesAvailable())
                Adjust.OnPause();
        }

        private bool GooglePlayServicesAvailable()
        {
            // Any result other than Success, such as missing or outdated services, counts as
            // unavailable.
            return GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success;
        }
    }
}
