/*
 * Prepares a recorded composition for upload and then uploads it. It collects a title,
 * description, privacy, e-mail recipients and a Facebook-sharing switch, and writes title,
 * description and privacy straight through to the current TrackCompositionViewModel. Init splits
 * the video paths and awaits LoadData, which loads the account and takes the current composition
 * or a new one from the composer service; it then builds the Facebook connect view model. Upload
 * validates, shows the main screen and awaits the composer service's upload with the share
 * settings. The local videos are deleted and the page closed only if that call returns without an
 * exception; cancelling stops the media upload, deletes the videos and navigates back.
 */
namespace Soltanix.Mobile.Core.ViewModels
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Platform;
    using Cirrious.MvvmCross.Plugins.File;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;
    using Common.Core.Services;
    using Common.Core.Services.OAuth;
    using Chance.MvvmCross.Plugins.UserInteraction;
    using Common.Core.Messenger;
    using FluentValidation;
    using Data;
    using Enumerations;
    using Items;
    using Models;
    using Resources;
    using Services;
    using Command = Cirrious.MvvmCross.ViewModels.MvxCommand;
    using ICommand = System.Windows.Input.ICommand;

    #endregion

    public class UploadShakeViewModel : ShBasePageViewModel
    {
        #region Private Fields

        private readonly ISettings _settings;
        private readonly IMvxMessenger _messenger;
        private readonly IMvxTrace _trace;
        private readonly IUserInteraction _userInteraction;
        private readonly IComposerService _composerService;
        private readonly IAccountService _accountService;
        private readonly IMvxFileStore _fileStore;
        /// <summary>
        /// Paths of the recorded clips, filled by Init; Upload and CancelUpload both delete every
        /// path in this list.
        /// </summary>
        private List<string> _videoFiles;
        private ContentItem _soundItem;
        private bool _muteAudioTracksOfVideos;
        /// <summary>
        /// Built by Init only for the Facebook provider; the ShareFacebook setter depends on it to
        /// connect.
        /// </summary>
        private OAuthMembershipViewModel _facebookViewModel;
        private bool _internetConnection = true;
        private TrackCompositionViewModel _trackCompositionViewModel;
        private bool _shareFacebook;
        private string _title;
        private string _description;
        private string _emails;
        private PrivacyTypeItem _privacy;
        /// <summary>
        /// Created on the first read of ShareModel and then kept, so modes that Upload adds stay in
        /// its list for the life of this view model.
        /// </summary>
        private ShareModel _shareModel;
        #endregion

        /// <summary>
        /// Only analytics is passed in; every other service comes from the Mvx container.
        /// </summary>
        public UploadShakeViewModel(IAnalytics analytics)
            : base(analytics)
        {
            _settings = Mvx.Resolve<ISettings>();
            _fileStore = Mvx.Resolve<IMvxFileStore>();
            _userInteraction = Mvx.Resolve<IUserInteraction>();
            _composerService = Mvx.Resolve<IComposerService>();
            _accountService = Mvx.Resolve<IAccountService>();
            _trace = Mvx.Resolve<IMvxTrace>();
            _messenger = Mvx.Resolve<IMvxMessenger>();

            //Privacy types for the composition
            PrivacyTypes = Enum.GetValues(typeof(PrivacyType))
                .OfType<PrivacyType>()
                .Where(v => v != PrivacyType.Friends && v != PrivacyType.Recipients)
                .Select(p => new PrivacyTypeItem() { PrivacyType = p }).ToList();

            // Defaults to Follower, which the filter above keeps; no composition exists yet, so
            // the Privacy setter only stores the value and raises the change.
            Privacy = PrivacyTypes.FirstOrDefault(p => p.PrivacyType == PrivacyType.Follower);

            //Resolving validators
            Validator = Mvx.Resolve<IValidator<UploadShakeViewModel>>();
        }

        #region Public Methods

        /// <summary>
        /// The paths arrive joined by ';', so "a.mp4;b.mp4" gives two entries; an empty or
        /// whitespace string gives an empty list. Parts are not trimmed or filtered, so a trailing
        /// ';' adds an empty entry.
        /// </summary>
        public async void Init(string videoFiles = "", bool muteAudioTracksOfVideos = false)
        {
            _videoFiles = !string.IsNullOrWhiteSpace(videoFiles) ? videoFiles.Split(';').ToList() : new List<string>();
            _muteAudioTracksOfVideos = muteAudioTracksOfVideos;

            // Must finish first: it loads the account that the Facebook membership below is read
            // from.
            await LoadData();

            // Create connect to social network viewmodels
            var oAuthLogin = Mvx.Resolve<IOAuthLogin>();
            var repository = Mvx.Resolve<IAuthenticationRepository>();
            // Walks every provider value, but only Facebook builds a view model; every other value
            // goes on to the next one.
            var authenticationProviders = (OAuthProvider[])Enum.GetValues(typeof(OAuthProvider));
            for (var i = 0; i < authenticationProviders.Length; i++)
            {
                var authenticationProvider = authenticationProviders[i];
                switch (authenticationProvider)
                {
                    case OAuthProvider.Facebook:
                        OAuthMembership oAuthMembership;
                        try
                        {
                            // LINQ throws ArgumentNullException when OAuthMemberships is null; the
                            // catch below turns that into a fresh, unlinked membership. If the
                            // account has no Facebook membership, a new one is used as well.
                            oAuthMembership =
                                _accountService.Account.OAuthMemberships.FirstOrDefault(
                                    p => p.Provider == authenticationProvider) ??
                                new OAuthMembership() { Provider = authenticationProvider };
                        }
                        catch (ArgumentNullException)
                        {
                            var trace = Mvx.Resolve<IMvxTrace>();
                            trace.Trace(MvxTraceLevel.Warning, GetType().Name, "Account.OAuthMemberships was null");
                            oAuthMembership = new OAuthMembership() { Provider = authenticationProvider };
                        }
                        // Replaces any earlier Facebook view model, so calling Init again rebuilds
                        // it from the reloaded account.
                        _facebookViewModel = new OAuthMembershipViewModel(oAuthMembership, _accountService.Account, oAuthLogin, repository);
                        break;
                    default:
                        continue;
                }
            }

            // Track view
            Analytics.TrackPageView(this);
        }

        public bool InternetConnection
        {
            get { return _internetConnection; }
            set
            {
                _internetConnection = value;
                // Raises the change on every set, even when the value is unchanged.
                RaisePropertyChanged(() => InternetConnection);
            }
        }

        /// <summary>
        /// Adopts a composition for this page and copies its state into the page's fields.
        /// </summary>
        private void SetTrackCompositionViewModel(TrackCompositionViewModel model)
        {
            // Setting the same instance again returns here, so the title suffix below is not
            // applied twice.
            if (model == _trackCompositionViewModel)
            {
                return;
            }

            _trackCompositionViewModel = model;
            // Writes the field directly rather than the Privacy setter, so the composition's own
            // privacy is read and not written back.
            _privacy = PrivacyTypes.FirstOrDefault(p => p.PrivacyType == _trackCompositionViewModel.Privacy);
            if (!string.IsNullOrWhiteSpace(model.Title) && model.TemplateId > 0)
            {
                // Runs only for a template composition that already has a title. For example, the
                // title "Dance" becomes "Dance <By> <first name>" through the Title setter, which
                // also writes it back to the composition.
                Title = string.Format("{0} {1} {2}", TrackCompositionViewModel.Title, CoreResources.By, _accountService.Account.FirstName);
            }
            // Refreshes every binding at once, because title, privacy and the composition may all
            // have changed.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Sets view model which stores all needed data for the composition
        /// </summary>
        public TrackCompositionViewModel TrackCompositionViewModel
        {
            get { return _trackCompositionViewModel; }
            // Private, so only LoadData swaps the composition, always through
            // SetTrackCompositionViewModel.
            private set { SetTrackCompositionViewModel(value); }
        }

        public bool ShareFacebook
        {
            get
            {
                return _shareFacebook;
            }
            set
            {
                // Turning sharing on only takes effect once the connect callback reports success;
                // until then _shareFacebook keeps its old value. Before Init has built
                // _facebookViewModel, the switch is only set back.
                if (value && _facebookViewModel == null)
                    RaisePropertyChanged(() => ShareFacebook);
                else if (value)
                    _facebookViewModel.Connect((success) =>
                    {
                        _shareFacebook = success;
                        RaisePropertyChanged(() => ShareFacebook);
                    });
                else
                {
                    // Turning sharing off only clears the flag; it does not disconnect the
                    // Facebook membership.
                    _shareFacebook = value;
                    RaisePropertyChanged(() => ShareFacebook);
                }
            }
        }

        public OAuthMembershipViewModel FacebookViewModel
        {
            get
            {
                return _facebookViewModel;
            }
        }

        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // Before LoadData sets a composition the title is kept only here; afterwards each
                // set is copied into the composition.
                _title = value;
                RaisePropertyChanged(() => Title);
                if (TrackCompositionViewModel != null)
                    TrackCompositionViewModel.Title = _title;
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                // Copied into the composition the same way as Title, once one exists.
                _description = value;
                RaisePropertyChanged(() => Description);
                if (TrackCompositionViewModel != null)
                    TrackCompositionViewModel.Description = _description;
            }
        }

        public string Emails
        {
            get
            {
                return _emails;
            }
            set
            {
                // Stored raw; it is split into addresses each time ShareModel is read.
                _emails = value;
                RaisePropertyChanged(() => Emails);
            }
        }

        public List<PrivacyTypeItem> PrivacyTypes
        {
            get;
            private set;
        }

        public PrivacyTypeItem Privacy
        {
            get
            {
                return _privacy;
            }
            set
            {
                // When a composition exists, the value must not be null, because its PrivacyType
                // is copied into the composition.
                _privacy = value;
                RaisePropertyChanged(() => Privacy);

                if (TrackCompositionViewModel != null)
                    TrackCompositionViewModel.Privacy = _privacy.PrivacyType;
            }
        }
        #endregion

        #region ViewModelBases Methods

        /// <summary>
        /// Get data from service
        /// </summary>
        public override async Task LoadData()
        {
            // The account is read below (Facebook link, the author's name), as the settings pages load it.
            await _accountService.Load();
            // Keeps an in-progress composition with its data; a new one is created only when the
            // composer service has none.
            TrackCompositionViewModel = _composerService.CurrentComposition ?? await _composerService.Create();
            RaisePropertyChanged(() => TrackCompositionViewModel);
        }

        #endregion
        #region Commands

        private ShareModel ShareModel
        {
            get
            {
                if (_shareModel == null)
                {
                    // Every share starts with the Soltanix mode and an empty message; Upload adds
                    // Facebook and Mail.
                    _shareModel = new ShareModel()
                    {
                        ShareModes = new List<ShareMode>() { ShareMode.Soltanix },
                        Message = string.Empty
                    };
                }

                // The contact picker joins addresses with ", ", so empty parts are dropped.
                _shareModel.Email = Emails != null ? Emails.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).ToList() : null;
                // Two addresses typed as "first, second" split into two entries; a null Emails
                // gives a null list, which Upload checks for.
                return _shareModel;
            }
        }

        public ICommand UploadCommand
        {
            get
            {
                // A new command is built on every read of the property.
                return new Command(Upload);
            }
        }

        private async void Upload()
        {
            // Nothing happens unless the validator resolved in the constructor accepts the page.
            if (Validate())
            {
                IsLoading = true;

                if (ShareFacebook)
                {
                    // The switch may already be on, but the link is checked again against the
                    // account's current membership before Facebook is added.
                    var success = await LoginExternalProvider(OAuthProvider.Facebook);
                    if (success)
                    {
                        ShareModel.ShareModes.Add(ShareMode.Facebook);

                        // What kind of facebook message
                        ShareModel.FbShareMode = "post";
                    }
                    else
                        ShareFacebook = false;
                }

                // Mail is added only when at least one address was parsed.
                if (ShareModel.Email != null && ShareModel.Email.Count > 0)
                {
                    ShareModel.ShareModes.Add(ShareMode.Mail);
                }
                // The main screen is shown before the upload starts, so the rest of this method
                // runs in the background while the user is on that screen.
                ShowViewModel<MainViewModel>();
                IsLoading = false;

                TrackCompositionViewModel compositionViewModel = null;

                try
                {
                    // A copy, since the upload takes uploaded files out of the list it gets and all
                    // of them are deleted below.
                    compositionViewModel = await _composerService.UploadComposition(TrackCompositionViewModel, ShareModel,
                                                                                    _videoFiles.ToList(), _muteAudioTracksOfVideos);
                }
                catch (OperationCanceledException ex)
                {
                    // Returns before the videos are deleted and before this page is closed.
                    _messenger.Publish(new ToastMessage(this, ToastMessageType.Info, CoreResources.UploadCanceled));
                    _trace.Trace(MvxTraceLevel.Diagnostic, "Composition Upload", "Upload cancelled by user " + ex.Message + " " + ex.ToString());
                    return;
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Unauthorized and web errors are reported and return early like a cancel, so
                    // the recorded videos are kept on failure.
                    if (this.HandleUnauthorizedAccess(ex))
                    {
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                    return;
                }
                catch (WebException ex)
                {
                    // The handler reports the error, and the return keeps the videos and the page.
                    this.HandleWebException(ex);
                    return;
                }
                catch (HttpRequestException)
                {
                    // No connection or the server unreachable: the same message as a web error.
                    this.HandleWebException(null);
                    return;
                }

                // The upload returned normally, so the recorded videos are no longer needed.
                IsLoading = false;

                // Deletes the paths in the original list, not in the copy given to the upload.
                foreach (var videoFile in _videoFiles)
                {
                    _fileStore.DeleteFile(videoFile);
                }

                // Closes this page, which was left open behind the main screen during the upload.
                Close(this);
            }
        }
        public ICommand CancelUploadCommand
        {
            get
            {
                // Like UploadCommand, a new command is built on each read.
                return new Command(CancelUpload);
            }
        }

        private async void CancelUpload()
        {
            // Answering No leaves the upload, the videos and the page untouched.
            if (await _userInteraction.ConfirmAsync(CoreResources.UploadCancel, string.Empty, CoreResources.Yes, CoreResources.No))
            {
                // The media upload is stopped before the videos it may be reading are deleted.
                _composerService.CancelUploadMediaFiles();
                foreach (var videoFile in _videoFiles)
                {
                    _fileStore.DeleteFile(videoFile);
                }
                NavigateBack(this);
                // On phones the back navigation alone does not reach the main screen, so it is
                // shown explicitly; the clip is given up, so the next recording starts afresh.
                if (_settings.IsPhone)
                {
                    await _composerService.Create();
                    ShowViewModel<MainViewModel>();
                }
            }
        }
        /// <summary>
        /// Connects to the user's account of an external service (for example facebook, currently only facebook is supported)
        /// </summary>
        /// <param name="authenticationProvider"></param>
        /// <returns></returns>
        private async Task<bool> LoginExternalProvider(OAuthProvider authenticationProvider)
        {
            // Stays false unless the membership view model reports a connection.
            var connected = false;
            var account = _accountService.Account;
            OAuthMembership oAuthMembership;
            try
            {
                // Same lookup as in Init: a null membership list or a missing Facebook entry falls
                // back to a new, unlinked membership.
                oAuthMembership = account.OAuthMemberships.FirstOrDefault(p => p.Provider == authenticationProvider) ?? new OAuthMembership() { Provider = authenticationProvider };
            }
            catch (ArgumentNullException)
            {
                var trace = Mvx.Resolve<IMvxTrace>();
                trace.Trace(MvxTraceLevel.Warning, GetType().Name, "Account.OAuthMemberships was null");
                oAuthMembership = new OAuthMembership() { Provider = authenticationProvider };
            }
            var oauthLogin = Mvx.Resolve<IOAuthLogin>();
            var repository = Mvx.Resolve<IAuthenticationRepository>();


            // A new view model built from the account's current state, so a link made through the
            // page's switch is seen here.
            var oAuthMembershipViewModel = new OAuthMembershipViewModel(oAuthMembership, account, oauthLogin, repository);
            if (!oAuthMembershipViewModel.IsConnected)
            {
                // The connect runs with no callback, so the result is read from IsConnected after
                // the await.
                await oAuthMembershipViewModel.Connect(null);
                connected = oAuthMembershipViewModel.IsConnected;
            }
            else
            {
                connected = oAuthMembershipViewModel.IsConnected;
            }
            // True only if the account was already linked or the connect attempt linked it.
            return connected;
        }

        #endregion
    }
}
