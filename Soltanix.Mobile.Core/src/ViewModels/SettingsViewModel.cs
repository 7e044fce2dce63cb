/*
 * Drives a settings screen that works in two ways: on phones each section is opened as a view
 * model of its own, while on other devices the sections are held as child pages in Pages and shown
 * one at a time through ActivePage. The constructor builds the child pages (only when not a phone)
 * and a list of labelled links. Every link command either opens a view model directly or goes
 * through ShowViewModelInSettingsDeviceAgnostic, which picks phone navigation or a page switch.
 * Init loads the account and, on tablets, every child page, then selects the first page. Logout
 * clears the stored token, and deletion posts a contact request and logs out when the request is
 * accepted.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Cirrious.CrossCore.Plugins;
using Cirrious.MvvmCross.Localization;
using Cirrious.MvvmCross.ViewModels;
using Chance.MvvmCross.Plugins.UserInteraction;
using Common.Core.Messenger;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Common.Core.Services;
using Common.Core.ViewModels;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class SettingsViewModel : BasePageViewModel
    {
        private readonly ISettings _settings;
        private readonly IAccountService _accountService;
        private readonly IAnalytics _analytics;
        private readonly IContactRepository _contactRepository;
        private readonly IUserInteraction _userInteraction;

        /// <summary>
        /// Only three services are injected; the contact repository and user interaction come from
        /// the Mvx container. Pages is built before the links, although the link commands only read
        /// Pages when they run.
        /// </summary>
        public SettingsViewModel(IAnalytics analytics, IAccountService accountService, ISettings settings) : base(analytics)
        {
            _analytics = analytics;
            _accountService = accountService;
            _settings = settings;
            _contactRepository = Mvx.Resolve<IContactRepository>();
            _userInteraction = Mvx.Resolve<IUserInteraction>();

            Pages = CreateSettingsPages();

            // Links are grouped by Section: six under the account section and two under the terms
            // section. Each command property returns a new MvxCommand, so every link keeps the
            // instance it got here.
            SettingsLinks = new ObservableCollection<SettingsLink>
            {
                new SettingsLink
                {
                    Label = CoreResources.SettingsAccount,
                    Section = CoreResources.SettingsAccount,
                    Command = new MvxCommand(ShowViewModelInSettingsDeviceAgnostic<AccountViewModel>)
                },
                new SettingsLink
                {
                    Label = CoreResources.SettingsProfile,
                    Section = CoreResources.SettingsAccount,
                    Command = new MvxCommand(ShowViewModelInSettingsDeviceAgnostic<ProfileViewModel>)
                },
                new SettingsLink
                {
                    Label = CoreResources.SettingsPremium,
                    Section = CoreResources.SettingsAccount,
                    Command = ShowPremiumCommand
                },
                new SettingsLink
                {
                    Label = CoreResources.ShowSocialMedia,
                    Section = CoreResources.SettingsAccount,
                    Command = ShowSocialMediaAccountsCommand
                },
				new SettingsLink
				{
					Label = CoreResources.SettingsNotifications,
					Section = CoreResources.SettingsAccount,
					Command = ShowNotificationSettingsCommand
				},
                new SettingsLink
                {
                    Label = CoreResources.DeleteAccount,
                    Section = CoreResources.SettingsAccount,
                    Command = DeletionRequestCommand
                },
                new SettingsLink
                {
                    Label = CoreResources.TermsOfUse,
                    Section = CoreResources.SettingsTerms,
                    Command = ShowTermsOfUseCommand
                },
                new SettingsLink
                {
                    Label = CoreResources.Privacy,
                    Section = CoreResources.SettingsTerms,
                    Command = ShowPrivacyCommand
                }
            };
        }

        public ObservableCollection<SettingsLink> SettingsLinks
        {
            get { return _settingsLinks; }
            set { SetProperty(ref _settingsLinks, value); }
        }

        /// <summary>
        /// LoadData is awaited first, so the page view is tracked only after loading ends,
        /// including when a load error was handled.
        /// </summary>
        public async Task Init()
        {
            await LoadData();          
            Analytics.TrackPageView(this);
        }

        /// <summary>
        /// The two caught exception types are handled and loading goes on to the tablet step. Any
        /// other exception leaves the method before IsLoading is set back to false.
        /// </summary>
        public async Task LoadData()
        {
            IsLoading = true;

            try
            {
                await _accountService.Load();
            }
            catch (UnauthorizedAccessException ex)
            {
                // HandleUnauthorizedAccess decides whether to navigate; login is shown only when
                // it returns true.
                if (this.HandleUnauthorizedAccess(ex)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }

            // Pages is built whenever the device is not a phone, but child pages are only loaded
            // here on tablets, one after another in this order. Account and Profile are found with
            // OfType, which also matches subclasses; the others use exact type matches. Setting
            // ActivePage to Pages.First() selects AccountViewModel, the first item
            // CreateSettingsPages adds, and this runs SetActivePage.
            if (_settings.IsTablet)
            {
                await Pages.OfType<AccountViewModel>().First().LoadData();
                await Pages.OfType<ProfileViewModel>().First().LoadData();
                await SocialMedia.LoadData();
                await NotificationSettings.LoadData();
                await Privacy.LoadData();
                await TermsOfUse.LoadData();
                await Premium.LoadData();
                ActivePage = Pages.First();
            }

            IsLoading = false;
        }

        /// <summary>
        /// Returns null on phones, so Pages and the typed page properties must not be used there.
        /// The order matters: the first item becomes the default page on tablets. Each typed
        /// accessor expects one page of its exact type, and First throws if it is missing.
        /// </summary>
        private ObservableCollection<ISettingsViewModel> CreateSettingsPages()
        {
            if (_settings.IsPhone)
                return null;

            return new ObservableCollection<ISettingsViewModel>
            {
                new AccountViewModel(_analytics, _settings, Mvx.Resolve<IAccountService>(), Mvx.Resolve<IMvxMessenger>()), 
                new SocialMediaViewModel(_analytics, Mvx.Resolve<IAccountService>(), _settings), 
                new NotificationSettingsViewModel(_analytics, Mvx.Resolve<INotificationSettingsRepository>(), _settings), 
                new PrivacyViewModel(_analytics, Mvx.Resolve<IAccountService>(), Mvx.Resolve<IStaticContentRepository>(), _settings), 
                new TermsOfUseViewModel(_analytics, Mvx.Resolve<IAccountService>(), Mvx.Resolve<IStaticContentRepository>(), _settings), 
                new ProfileViewModel(_analytics, Mvx.Resolve<IUserRepository>(), Mvx.Resolve<IAccountService>(), _settings),
                new PremiumViewModel(_analytics, Mvx.Resolve<IAccountService>()),
            };
        }

        /// <summary>
        /// Runs as async void from the ActivePage setter, so the setter returns before any loading
        /// ends. The equality check stops repeated loading, change events and page-view tracking
        /// when the same page is set again. _activePage is stored before the await, so the getter
        /// shows the new page at once, but the change notification is only raised once notification
        /// settings have finished loading, and only the first time (DataLoaded false). If the page
        /// is not an MvxViewModel, null is passed to TrackPageView.
        /// </summary>
        private async void SetActivePage(ISettingsViewModel value)
        {
            if (_activePage == value)
                return;

            _activePage = value;

            var notificationSettings = _activePage as NotificationSettingsViewModel;
            
            if (notificationSettings != null)
            {
                if(!notificationSettings.DataLoaded)
                    await notificationSettings.LoadData();
            }
            
            RaisePropertyChanged(() => ActivePage);
            Analytics.TrackPageView(value as MvxViewModel);
        }

        public ISettingsViewModel ActivePage
        {
            get { return _activePage; }
            set { SetActivePage(value); }
        }

        public ObservableCollection<ISettingsViewModel> Pages { get; private set; }

        public SocialMediaViewModel SocialMedia
        {
            // Matches by exact runtime type, so a subclass of SocialMediaViewModel would not be
            // found; the same holds for the accessors below.
            get { return Pages.First(n => n.GetType() == typeof (SocialMediaViewModel)) as SocialMediaViewModel; }
        }

        public NotificationSettingsViewModel NotificationSettings
        {
            get
            {
                return Pages.First(n => n.GetType() == typeof (NotificationSettingsViewModel)) as
                    NotificationSettingsViewModel;
            }
        }

        public PrivacyViewModel Privacy
        {
            get
            {
                return Pages.First(n => n.GetType() == typeof (PrivacyViewModel)) as
                    PrivacyViewModel;
            }
        }

        public TermsOfUseViewModel TermsOfUse
        {
            get
            {
                return Pages.First(n => n.GetType() == typeof (TermsOfUseViewModel)) as
                    TermsOfUseViewModel;
            }
        }
        
        public PremiumViewModel Premium
        {
            get
            {
                return Pages.First(n => n.GetType() == typeof(PremiumViewModel)) as
                    PremiumViewModel;
            }
        }

        public string VersionInfo
        {
            get { return _settings.VersionInfo; }
        }

        public string BuildInfo
        {
            get { return _settings.BuildInfo; }
        }

        public string VersionAndBuildInfo
        {
            get { return _settings.VersionAndBuildInfo; }
        }

        /// <summary>
        /// Like the other command properties, each read creates a new MvxCommand.
        /// </summary>
        public ICommand LogoutCommand
        {
            get { return new MvxCommand(Logout); }
        }

        public ICommand ShowSocialMediaAccountsCommand
        {
            get { return new MvxCommand(ShowSocialMediaAccounts); }
        }

        public ICommand ShowNotificationSettingsCommand
        {
            get { return new MvxCommand(ShowNotificationSettings); }
        }

        public ICommand ShowPremiumCommand
        {
            get { return new MvxCommand(ShowPremium); }
        }

        public ICommand ShowTermsOfUseCommand
        {
            get { return new MvxCommand(ShowTermsOfUse); }
        }

        public ICommand ShowPrivacyCommand
        {
            get { return new MvxCommand(ShowPrivacy); }
        }

        public ICommand DeletionRequestCommand
        {
            get { return new MvxCommand(DeletionRequest); }
        }

        /// <summary>
        /// The token is cleared before push unregistration and navigation, so later requests run
        /// without the stored token.
        /// </summary>
        private void Logout()
        {
            _settings.Token = string.Empty;
            var push = Mvx.Resolve<IPushNotificationService>();
            push.UnRegisterPushNotifications();
            Analytics.TrackEvent("settings", "logout", "logout", 0);
            ShowViewModel<LoginRegisterViewModel>();
        }

        private void ShowSocialMediaAccounts()
        {
            ShowViewModelInSettingsDeviceAgnostic<SocialMediaViewModel>();
        }

        private void ShowNotificationSettings()
        {
            ShowViewModelInSettingsDeviceAgnostic<NotificationSettingsViewModel>();
        }

        private void ShowPremium()
        {
            ShowViewModelInSettingsDeviceAgnostic<PremiumViewModel>();
        }

        private void ShowTermsOfUse()
        {
            ShowViewModelInSettingsDeviceAgnostic<TermsOfUseViewModel>();
        }

        private void ShowPrivacy()
        {
            ShowViewModelInSettingsDeviceAgnostic<PrivacyViewModel>();
        }

        /// <summary>
        /// Async void, started from a command. Nothing is sent unless the user confirms. The
        /// contact is built from the loaded account, with the name formatted as "First Last", for
        /// example "Ann Lee".
        /// </summary>
        private async void DeletionRequest()
        {
            var deleteAccount =
                await _userInteraction.ConfirmAsync(CoreResources.DeleteAccountMessage, string.Empty,
                    CoreResources.Yes, CoreResources.No);

            // Declining the dialog ends the request with no message and no analytics.
            if (!deleteAccount)
                return;

            var contact = new Contact
            {
                Email = _accountService.Account.Email, 
                Name = string.Format("{0} {1}", _accountService.Account.FirstName, _accountService.Account.LastName),
                Message =
                    string.Format("Mobile App Deletion Request. Please delete my account. Email:  {0}",
                        _accountService.Account.Email),
                Reason = "5"
            };

            try
            {
                var posted = await _contactRepository.Post(contact);

                // Logout and the success toast happen only when Post returns true. A false result
                // ends the method silently and the user stays logged in.
                if (posted)
                {
                    Logout();
                    var messenger = Mvx.Resolve<IMvxMessenger>();
                    messenger.Publish(new ToastMessage(this, ToastMessageType.Success,
                        CoreResources.AccountWillBeDeletedMessage));
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Same handling as in LoadData: login is shown only when HandleUnauthorizedAccess
                // returns true.
                if (this.HandleUnauthorizedAccess(ex)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }
            catch (HttpRequestException)
            {
                // No connection or the server unreachable: the same message as a web error.
                this.HandleWebException(null);
            }
        }

        /// <summary>
        /// Phones navigate to T as a separate screen. Other devices switch ActivePage to the child
        /// page whose exact type is T. If no page has that type, FirstOrDefault gives null and
        /// ActivePage becomes null, which goes through SetActivePage like any other value.
        /// </summary>
        private void ShowViewModelInSettingsDeviceAgnostic<T>() where T : IMvxViewModel
        {
            if (_settings.IsPhone)
            {
                ShowViewModel<T>();
            }
            else
            {
                ActivePage = Pages.FirstOrDefault(x => x.GetType() == typeof (T));
            }
        }

        /// <summary>
        /// Backing field for ActivePage. It is only written through SetActivePage, so every change
        /// goes through its equality check and notification.
        /// </summary>
        private ISettingsViewModel _activePage;
        private ObservableCollection<SettingsLink> _settingsLinks;
    }
}
