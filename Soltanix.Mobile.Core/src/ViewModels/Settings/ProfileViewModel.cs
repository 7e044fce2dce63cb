/*
 * Backs the profile settings page by binding first name, last name and language to the account
 * loaded from the account service, and saves them through the user repository. LoadData has to run
 * first; until it sets the account, these properties read null or a default pair and ignore
 * writes. Save validates, then sends the names with the selected language key, and on a non-null
 * result publishes a toast. Authorization errors may redirect to login, and network errors go to
 * the web-error handler. The language choices come from a fixed two-entry dictionary keyed by
 * language code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Messenger;
using Common.Core.Services;
using Common.Core.ViewModels;
using FluentValidation;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels.Settings
{
    public class ProfileViewModel : BasePageViewModel, ISettingsViewModel
    {
        #region Constructors and Destructors

        public ProfileViewModel(IAnalytics analytics, IUserRepository userRepository, IAccountService accountService, ISettings settings) : base(analytics)
        {
            _userRepository = userRepository;
            _accountService = accountService;
            _settings = settings;

            Validator = Mvx.Resolve<IValidator<ProfileViewModel>>();
        }

        #endregion

        #region Methods

        public async Task Init()
        {
            await LoadData();

            if (_settings.IsPhone)
            {
                Analytics.TrackPageView(this);
            }
        }

        public async Task LoadData()
        {
            try
            {
                await _accountService.Load();
                _account = _accountService.Account;
                // Tells bindings to re-read every property now that the account object is set.
                RaiseAllPropertiesChanged();
            }
            catch (UnauthorizedAccessException exception)
            {
                if (this.HandleUnauthorizedAccess(exception))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException webException)
            {
                this.HandleWebException(webException);
            }
        }

        private async void Save()
        {
            if (Validate())
            {
                try
                {
                    // Language.Key is the account's code when that code is in the list. For a code
                    // outside it, such as "fr", Language is the default pair and a null key is
                    // sent.
                    var result = await _userRepository.UpdateProfile(FirstName, LastName, Language.Key);

                    // A null result publishes nothing and shows no error.
                    if (result != null)
                    {
                        // The messenger is resolved at save time, not injected.
                        var messenger = Mvx.Resolve<IMvxMessenger>();
                        messenger.Publish(new ToastMessage(this, ToastMessageType.Info, CoreResources.SettingsAccountSaved));
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    // Same handling as in LoadData: when the handler returns true, the login
                    // screen is shown.
                    if (this.HandleUnauthorizedAccess(exception))
                    {
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                }
                catch (WebException webException)
                {
                    this.HandleWebException(webException);
                }
                catch (HttpRequestException)
                {
                    // No connection or the server unreachable: the same message as a web error.
                    this.HandleWebException(null);
                }
            }
        }

        #endregion

        #region Public Properties

        public string Caption
        {
            get { return CoreResources.SettingsProfile; }
        }

        public string FirstName
        {
            // These properties read the loaded account; before LoadData has set it they read
            // null and ignore writes.
            get { return _account == null ? null : _account.FirstName; }
            // Unlike Language, the name setters raise no change notification.
            set { if (_account != null) _account.FirstName = value; }
        }

        public string LastName
        {
            get { return _account == null ? null : _account.LastName; }
            set { if (_account != null) _account.LastName = value; }
        }

        public KeyValuePair<string, string> Language
        {
            // Returns the entry whose key equals the account's language code; with no account or
            // no match, FirstOrDefault yields a pair whose key and value are null.
            get { return _languages.FirstOrDefault(p => _account != null && p.Key == _account.Language); }
            set
            {
                if (_account == null || _account.Language == value.Key)
                {
                    return;
                }

                _account.Language = value.Key;
                RaisePropertyChanged(() => Language);
            }
        }

        public Dictionary<string, string> Languages
        {
            get { return _languages; }
        }

        public ICommand SaveCommand
        {
            get { return new MvxCommand(Save); }
        }

        #endregion

        #region Instance Fields

        private Account _account;

        private readonly IUserRepository _userRepository;
        private readonly IAccountService _accountService;
        private readonly ISettings _settings;

        /// <summary>
        /// Keys are the codes stored on the account and values are the names shown; Language can
        /// match only these two entries.
        /// </summary>
        private readonly Dictionary<string, string> _languages = new Dictionary<string, string>
			{
				{"en", "English"},
				{"de", "Deutsch"}
			};

        #endregion
    }
}
