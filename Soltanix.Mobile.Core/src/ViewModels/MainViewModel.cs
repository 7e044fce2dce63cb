/*
 * Builds the main screen from a fixed list of tab view models (feed, then recording on phones or
 * composer otherwise, then wizard, then profile) and tracks the active tab by its index in that
 * list. Init runs LoadAccount and then LoadData: LoadAccount wraps the current account in a
 * UserViewModel and, for accounts with a Facebook membership, loads friends. The welcome screen
 * and the Facebook-connect popup are derived from settings flags, the loading state and the
 * friends list. Tab switches go through SetActiveTab, which loads a tab's data on its first
 * activation and raises change notifications. A messenger subscription relays upload-progress
 * changes to the view.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Exceptions;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Core.ViewModels
{
	public class MainViewModel : ShBasePageViewModel
	{
	    private IBackgroundNotificationService _backgroundNotificationService;

        private readonly IAccountService _accountService;
        private readonly ISettings _settings;
        private readonly IFacebookFriendsRepository _fbFriendsRepository;
	    private readonly IUserRepository _userRepository;
	    private readonly IRateMyAppService _rateMyApp;

	    private IMvxMessenger _messenger;
        /// <summary>
        /// The MvvmCross messenger drops a subscription once its token is garbage collected, so the
        /// token is held in a field to keep the upload handler alive.
        /// </summary>
        private MvxSubscriptionToken _token;
        private UserViewModel _userViewModel;
        /// <summary>
        /// Starts at 0, so Feed is the active tab before any switch.
        /// </summary>
        private int _activeTabIndex;

        public MainViewModel(IAnalytics analytics, ISettings settings, IMvxFileStore fileStore, IAccountService accountService, IRateMyAppService rateMyApp)
			: base(analytics)
		{
            _accountService = accountService;
            _settings = settings;
            _rateMyApp = rateMyApp;
		    _fbFriendsRepository = Mvx.Resolve<IFacebookFriendsRepository>();
		    _userRepository = Mvx.Resolve<IUserRepository>();

			// The order of the adds fixes the tab indices: Feed is 0, Recording or Composer is 1,
			// Wizard is 2 and Profile is 3.
			TabViewModels = new List<ShBasePageViewModel>();
            Feed = new FeedViewModel(analytics, this, Mvx.Resolve<IBackgroundNotificationService>());
            TabViewModels.Add(Feed);
            if (settings.IsPhone)
            {
                Recording = new RecordingViewModel(settings, analytics, fileStore);
                TabViewModels.Add(Recording);
            }
            else
            {
                Composer = new ComposerViewModel(analytics, Mvx.Resolve<IComposerService>());
                TabViewModels.Add(Composer);
            }
            Wizard = new WizardTemplateChooserViewModel(analytics, this);
            TabViewModels.Add(Wizard);
			Profile = new UserProfileViewModel(analytics, _userRepository, Mvx.Resolve<IAccountService>(), settings);
			TabViewModels.Add(Profile);

		    _backgroundNotificationService = Mvx.Resolve<IBackgroundNotificationService>();

            _messenger = Mvx.Resolve<IMvxMessenger>();
            _token = _messenger.Subscribe<BackgroundNotificationMessage>(
                m =>
                {
                    // Only this property name is forwarded; UploadInProgress then reads its value
                    // from the background notification service.
                    if (m.PropertyName == "UploadInProgress")
                        RaisePropertyChanged(() => UploadInProgress);
                });
            
		}

	    public UserViewModel UserViewModel
	    {
	        get { return _userViewModel;}
            set 
            { 
                // The check is by reference, so assigning the same instance again raises no
                // notifications.
                if (_userViewModel == value)
                    return; 
                _userViewModel = value; 
                RaisePropertyChanged(() => UserViewModel);
                // These three are computed from UserViewModel and have no fields of their own, so
                // they must be re-raised whenever it changes.
                RaisePropertyChanged(() => ProfilePictureUrl);
                RaisePropertyChanged(() => UserName);
                RaisePropertyChanged(() => WelcomeText);
            }
	    }

        /// <summary>
        /// Set to true only in LoadAccount and never reset, so ShowFbConnectPopup can become true
        /// only after an account with a Facebook membership has loaded.
        /// </summary>
        bool IsFacebookAccount { get; set; }

	    void HideWelcome()
		{
			_settings.WelcomeScreenDone = true;
			// ShowWelcome reads this settings flag, so after this call it stays false no matter
			// how loading goes.
			RaisePropertyChanged(() => ShowWelcome);
		}

        void HideFacebookWelcome()
        {
            _settings.WelcomeFacebookScreenDone = true;
            RaisePropertyChanged(() => ShowFbConnectPopup);
            // ShowWelcome is false while the popup is showing, so closing the popup can make the
            // welcome appear and must be re-raised as well.
            RaisePropertyChanged(() => ShowWelcome);
        }

        public async Task LoadAccount()
        {
            // The welcome waits while the account and friends load (see ShowWelcome).
            FbFriendsLoading = true;
            await _accountService.Load();
            UserViewModel = new UserViewModel(_accountService.Account, _userRepository);
            var memberships = _accountService.Account.OAuthMemberships;
            List<User> friends = null;
            // Only the first Facebook membership is considered. Accounts without one skip friend
            // loading entirely, which leaves FbFriends null.
            var facebookMembership = memberships.FirstOrDefault(x => x.Provider == OAuthProvider.Facebook);
            if (facebookMembership != null)
            {
                IsFacebookAccount = true;
                // Unauthorized and HTTP failures are swallowed silently, and any other failure is
                // traced as a warning. In each of these cases friends stays null and FbFriends is
                // not replaced.
                try
                {
                    friends = await _fbFriendsRepository.Get();
                }
                catch (UnauthorizedAccessException) { }
                catch (HttpRequestException) { }
                catch (Exception e)
                {
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Warning, GetType().Name, e.Message);
                }
                if (friends != null)
                    FbFriends = new ObservableCollection<UserViewModel>(friends.Select(f => new UserViewModel(f, _userRepository)));
            }
            FbFriendsLoading = false;
            // The popup and welcome flags depend on FbFriendsLoading, IsFacebookAccount and
            // FbFriends together, so everything is re-raised once loading ends.
            RaiseAllPropertiesChanged();
        }

        public override async Task LoadData()
        {
            await base.LoadData();
            // The first tab is active from the start without being activated, so it loads here.
            if (!ActiveTabViewModel.DataLoaded)
                await ActiveTabViewModel.LoadData();

            // The rating check runs only after the active tab's data has loaded.
            await Mvx.Resolve<IRateMyAppService>().CheckForRating();
        }

	    /// <summary>
	    /// The account must load first, because LoadData and the welcome state rely on it. Only
	    /// unauthorized-access and web exceptions are handled here; any other exception escapes
	    /// Init.
	    /// </summary>
	    public async Task Init()
        {
            try
            {
                await LoadAccount();
                await LoadData();
            }
            catch (UnauthorizedAccessException ex)
            {
                // The login screen opens only when the handler reports true.
                if (this.HandleUnauthorizedAccess(ex)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException ex)
            {
                this.HandleWebException(ex);
            }
            return;
        }

		public FeedViewModel Feed { get; private set; }

		public UserProfileViewModel Profile { get; private set; }

		public ComposerViewModel Composer { get; private set; }

		public WizardTemplateChooserViewModel Wizard { get; private set; }

		public RecordingViewModel Recording { get; private set; }

		public List<ShBasePageViewModel> TabViewModels { get; private set; }

	    public string ProfilePictureUrl
	    {
	        // Returns an empty string until LoadAccount has set UserViewModel, so WelcomeText is
	        // formatted with an empty name at first.
	        get { return UserViewModel == null ? string.Empty : UserViewModel.ProfilePictureUrl; }
	    }

        public string UserName
        {
            get { return UserViewModel == null ? string.Empty : UserViewModel.Name; }
        }

		async void SetActiveTab(ShBasePageViewModel tab)
		{
		    // Recording never becomes the active tab: it opens as a separate view, and the active
		    // index stays unchanged.
		    if (tab == Recording)
		    {
                ShowViewModel<RecordingViewModel>();
		        return;
		    }

			var index = TabViewModels.IndexOf(tab);
			// Re-selecting the current tab does nothing; it is not reloaded and no page view is
			// tracked.
			if(_activeTabIndex == index)
				return;
			// The tab's data loads before the index changes. For example, switching from Feed to
			// an unloaded Wizard awaits its LoadData first, then sets the index to 2 and raises
			// both properties.
			if(!tab.DataLoaded)
				await tab.LoadData();
			_activeTabIndex = index;
			RaisePropertyChanged(() => ActiveTabViewModel);
			RaisePropertyChanged(() => ActiveTabIndex);

			this.Analytics.TrackPageView(tab);

		}

		public int ActiveTabIndex
		{
			get
			{
				return this._activeTabIndex;
			}
			set
			{
				// The setter only starts SetActiveTab, so the getter keeps returning the old index
				// until that tab's data has loaded. An index outside the list throws from the List
				// indexer.
				ActiveTabViewModel = TabViewModels[value];
			}
		}

		public ShBasePageViewModel ActiveTabViewModel
		{
			get
			{
				// Derived from the index rather than stored, so the two properties always agree.
				return TabViewModels[ActiveTabIndex];
			}
			set
			{
				this.SetActiveTab(value);
			}
		}

	    public bool UploadInProgress
	    {
            get { return _backgroundNotificationService.UploadInProgress; }
	    }

        public string WelcomeText
        {
            get
            {
                return string.Format(CoreResources.WelcomeHeadline, UserName);
            }
        }

		public bool ShowWelcome
		{
			get
			{
                // Hidden while friends load and while the Facebook popup shows. For example,
                // WelcomeScreenDone false, loading finished and no popup gives true.
                return !_settings.WelcomeScreenDone && !FbFriendsLoading && !ShowFbConnectPopup;
			}
		}

        public bool ShowFbConnectPopup
		{
			get
			{
                // True only for a Facebook account whose loading is finished, with at least one
                // friend, and whose popup has not been dismissed.
                return IsFacebookAccount && !FbFriendsLoading && GotFbFriends && !_settings.WelcomeFacebookScreenDone;
			}
		}

        public bool GotFbFriends
        {
            get { return FbFriends != null && FbFriends.Any(); }
        }

        public ObservableCollection<UserViewModel> FbFriends { get; private set; }

        public bool FbFriendsLoading { get; private set; }

		public ICommand CameraCommand
        {
			// On tablets Recording is null and the composer tab takes its place.
			get { return new MvxCommand(() => { HideWelcome(); SetActiveTab(Recording ?? (ShBasePageViewModel)Composer); }); }
        }

		public ICommand AssistantCommand
        {
			get { return new MvxCommand(() => { HideWelcome(); SetActiveTab(Wizard); }); }
        }

		public ICommand UsersCommand
        {
            get { return new MvxCommand(() => { HideWelcome(); SetActiveTab(Feed); }); }
        }

		public ICommand SearchCommand
        {
			get { return new MvxCommand(() => { HideWelcome(); ShowViewModel<SearchViewModel>(); }); }
        }

		public ICommand SettingsCommand
        {
			get { return new MvxCommand(() => { HideWelcome(); ShowViewModel<SettingsViewModel>(); }); }
        }


		public ICommand HideWelcomeCommand
        {
			get { return new MvxCommand(HideWelcome); }
        }

        public ICommand HideFbConnectFriendsCommand
        {
            get { return new MvxCommand(HideFacebookWelcome); }
        }
        
        public ICommand GoPremiumCommand
        {
            get { return new MvxCommand(() => ShowViewModel<PremiumViewModel>()); }
        }

        public ICommand FollowAllCommand
        {
            get 
            { 
                return new MvxCommand(() => 
                { 
                    // Each friend's follow command toggles, so friends already followed are
                    // skipped; FbFriends is null when no friends were loaded, so nothing is followed.
                    if (FbFriends == null)
                        return;
                    foreach (var user in FbFriends.Where(f => !f.IsFollowedByCurrentUser))
                    {
                        // Runs each friend's own follow command with a null parameter, one friend
                        // after another.
                        user.FollowUnFollowCommand.Execute(null); 
                    }
                }); 
            }
        }
	}
}
