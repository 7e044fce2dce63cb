/*
 * Main tabbed activity with four tabs: feed, then a second tab, then wizard and profile. The
 * second tab shows the composer when the view model has one, and an inline recorder otherwise. The
 * selected tab and the view model's ActiveTabViewModel are kept in step both ways. TabChanged
 * writes the chosen tab's view model into ActiveTabViewModel, and a change to that property moves
 * the tab bar through SetCurrentTab. The back key closes any open popup before it leaves the
 * screen, and resuming on the recording tab returns to the feed.
 */
using System.ComponentModel;
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Droid.Views;
using Common.Droid.Views;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
    [Activity(
        ScreenOrientation = ScreenOrientation.Portrait, 
        Label = "soltanix")]
    public class MainView : BaseTabbedView<MainViewModel>
    {
        private const string Feed = "feed";
        private const string Profile = "profile";
        /// <summary>
        /// On tablets the second tab has this tag and shows the composer instead of the recorder.
        /// </summary>
        private const string Composer = "composer";
        private const string Wizard = "wizard";
        private const string Recording = "recording";

        private RelativeLayout _welcomePopup;
        private RelativeLayout _fbConnectPopup;

        public MainView()
        {
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();
            SetContentView(Resource.Layout.MainView);

            _welcomePopup = FindViewById<RelativeLayout>(Resource.Id.mainView_welcomePopup);
            // An empty click handler makes the popup take taps, so they don't reach the tabs
            // beneath it.
            _welcomePopup.Click += (sender, e) => { return; };

            var tabSpec = TabHost.NewTabSpec(Feed);

            // Each tab's indicator is a fresh copy of the same button template, given its own
            // icon.
            var inflatedLayout = LayoutInflater.Inflate(Resource.Layout._template_TabButton, null);

            ImageView imgButton = inflatedLayout.FindViewById<ImageView>(Resource.Id.peekLayoutItem_btnPeek);
            imgButton.SetImageResource(Resource.Drawable.tab_icon_feed);

            tabSpec.SetIndicator( inflatedLayout );
            tabSpec.SetContent(CreateIntentFor(ViewModel.Feed));
            TabHost.AddTab(tabSpec);

            // Tablets have a composer, phones a recorder (MainViewModel builds one or the other).
            tabSpec = TabHost.NewTabSpec(ViewModel.Composer != null ? Composer : Recording);
            
            inflatedLayout = LayoutInflater.Inflate(Resource.Layout._template_TabButton, null);

            imgButton = inflatedLayout.FindViewById<ImageView>(Resource.Id.peekLayoutItem_btnPeek);
            imgButton.SetImageResource(Resource.Drawable.tab_icon_recording);

            tabSpec.SetIndicator( inflatedLayout );

            if (ViewModel.Composer != null)
                tabSpec.SetContent(CreateIntentFor(ViewModel.Composer));
            else
            {
                // The recorder layout is inflated straight into the tab content area, so its
                // mainView_recordLayout ID exists when SetContent refers to it below.
                LayoutInflater.Inflate(Resource.Layout.RecorderView, (ViewGroup) TabHost.TabContentView, true);
                tabSpec.SetContent(Resource.Id.mainView_recordLayout);
            }
            TabHost.AddTab(tabSpec);

            tabSpec = TabHost.NewTabSpec(Wizard);

            inflatedLayout = LayoutInflater.Inflate(Resource.Layout._template_TabButton, null);

            imgButton = inflatedLayout.FindViewById<ImageView>(Resource.Id.peekLayoutItem_btnPeek);
            imgButton.SetImageResource(Resource.Drawable.tab_icon_wizard);

            tabSpec.SetIndicator( inflatedLayout );
            tabSpec.SetContent(CreateIntentFor(ViewModel.Wizard));
            TabHost.AddTab(tabSpec);
            
            tabSpec = TabHost.NewTabSpec(Profile);

            inflatedLayout = LayoutInflater.Inflate(Resource.Layout._template_TabButton, null);

            imgButton = inflatedLayout.FindViewById<ImageView>(Resource.Id.peekLayoutItem_btnPeek);
            imgButton.SetImageResource(Resource.Drawable.tab_icon_profile);

            tabSpec.SetIndicator( inflatedLayout );
            tabSpec.SetContent(CreateIntentFor(ViewModel.Profile));
            TabHost.AddTab(tabSpec);
            
            // Both handlers are attached only after the tabs are added. Selecting the first tab
            // while tabs are being added therefore writes nothing to ActiveTabViewModel.
            TabHost.TabChanged += TabHostOnTabChanged;

            ViewModel.PropertyChanged += ViewModelOnPropertyChanged;

            // Moves the tab bar to match whatever ActiveTabViewModel already holds.
            SetCurrentTab();
        }

        public override void OnBackPressed()
        {
            // Popups close one per back press, the Facebook connect popup before the welcome
            // popup.
            if (ViewModel.ShowFbConnectPopup)
            {
                ViewModel.HideFbConnectFriendsCommand.Execute(null);
                return;
            }

            if (ViewModel.ShowWelcome)
            {
                ViewModel.HideWelcomeCommand.Execute(null);
                return;
            }

            base.OnBackPressed();
        }

        private void SetCurrentTab()
        {
            // Feed is used when none of the comparisons below match. For example, an active view
            // model equal to ViewModel.Wizard gives the tag "wizard".
            var tabId = Feed;
            if (ViewModel.ActiveTabViewModel == ViewModel.Recording)
            {
                tabId = Recording;
            }
            else if (ViewModel.ActiveTabViewModel == ViewModel.Composer)
            {
                tabId = Composer;
            }
            else if (ViewModel.ActiveTabViewModel == ViewModel.Wizard)
            {
                tabId = Wizard;
            }
            else if (ViewModel.ActiveTabViewModel == ViewModel.Profile)
            {
                tabId = Profile;
            }

            // When the change began in the tab bar, the tag already matches, so nothing more
            // happens and the two handlers don't call each other in a loop.
            if (tabId != TabHost.CurrentTabTag)
            {
                TabHost.SetCurrentTabByTag(tabId);
            }
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The property is matched by its name as a string, so renaming it in the view model
            // would silently stop the tab bar from following it.
            if (propertyChangedEventArgs.PropertyName == "ActiveTabViewModel")
            {
                SetCurrentTab();
            }
        }

        private void TabHostOnTabChanged(object sender, TabHost.TabChangeEventArgs tabChangeEventArgs)
        {
            // Any tag without a case below leaves ActiveTabViewModel unchanged.
            switch (tabChangeEventArgs.TabId)
            {
                case Feed:
                    ViewModel.ActiveTabViewModel = ViewModel.Feed;
                    break;
                case Recording:
                    ViewModel.ActiveTabViewModel = ViewModel.Recording;
                    break;
                case Composer:
                    ViewModel.ActiveTabViewModel = ViewModel.Composer;
                    break;
                case Wizard:
                    ViewModel.ActiveTabViewModel = ViewModel.Wizard;
                    break;
                case Profile:
                    ViewModel.ActiveTabViewModel = ViewModel.Profile;
                    break;
            }
        }
        
        protected override void OnResume()
        {
            base.OnResume();

            // Coming back to this activity while the inline recorder is showing switches both the
            // view model and the tab bar to the feed.
            if (TabHost.CurrentTabTag == Recording)
            {
                ViewModel.ActiveTabViewModel = ViewModel.Feed;
                SetCurrentTab();
            }
        }

        protected override void OnPause()
        {
            base.OnPause();
        }
    }
}
