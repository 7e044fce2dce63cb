/*
 * Backs the account settings page: it loads the account from the account service, exposes its
 * email and three password fields for binding, and saves them through the account repository.
 * LoadData must run before Email reads or accepts anything, because Email goes to the loaded
 * account object. Save validates first, then sends the email with the old and new password. A
 * false result or an authorization error is shown as a validation failure on Email, and a success
 * publishes a toast through the messenger. Logout clears the stored token, unregisters push
 * notifications and opens the login screen.
 */
using System;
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
using FluentValidation.Results;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels.Settings
{
    public class AccountViewModel : BasePageViewModel, ISettingsViewModel
    {
        private readonly IAccountRepository _accountRepository;
        private readonly IAccountService _accountService;
        private readonly IMvxMessenger _messenger;
        private readonly ISettings _settings;

        /// <summary>
        /// Account object taken from the account service by LoadData; it is null until then, and
        /// while it is null Email reads null and ignores writes.
        /// </summary>
        private Account _account;

        public AccountViewModel(IAnalytics analytics, ISettings settings, IAccountService accountService,
            IMvxMessenger messenger) : base(analytics)
        {
            _settings = settings;
            _accountService = accountService;
            _messenger = messenger;

            // The repository and the validator are resolved from the Mvx container instead of
            // being passed to the constructor.
            _accountRepository = Mvx.Resolve<IAccountRepository>();

            Validator = Mvx.Resolve<IValidator<AccountViewModel>>();
        }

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
                // Load fills the service's Account, and RaiseAllPropertiesChanged then lets
                // bindings re-read Email from that object.
                await _accountService.Load();
                _account = _accountService.Account;
                RaiseAllPropertiesChanged();
            }
            catch (UnauthorizedAccessException exception)
            {
                // When the handler returns true the user is sent to the login screen; otherwise
                // the page stays, and _account keeps its previous value, which is null on the
                // first load.
                if (this.HandleUnauthorizedAccess(exception))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException webException)
            {
                this.HandleWebException(webException);
            }

            if (_settings.IsPhone)
            {
                Analytics.TrackPageView(this);
            }
        }

        public string Caption
        {
            get { return CoreResources.SettingsAccount; }
        }

        public string Email
        {
            get { return _account == null ? null : _account.Email; }
            set
            {
                // Skips unchanged values, so writing the same email again raises no change
                // notification.
                if (_account == null || _account.Email == value)
                {
                    return;
                }
                _account.Email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        private string _passwordOld;

        public string PasswordOld
        {
            get { return _passwordOld; }
            set { SetProperty(ref _passwordOld, value, () => PasswordOld); }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value, () => Password); }
        }

        private string _passwordCheck;

        public string PasswordCheck
        {
            get { return _passwordCheck; }
            set { SetProperty(ref _passwordCheck, value, () => PasswordCheck); }
        }

        /// <summary>
        /// Being async void, the command does not hand the update's outcome to its caller, and
        /// exceptions other than the two caught types are not handled here.
        /// </summary>
        private async void Save()
        {
            if (Validate())
            {
                try
                {
                    // Sends the current email with the old and new password; true means saved, and
                    // false is shown as an email conflict.
                    var result = await _accountRepository.Update(Email, PasswordOld, Password);

                    if (result)
                    {
                        _messenger.Publish(new ToastMessage(this, ToastMessageType.Info,
                            CoreResources.SettingsAccountSaved));
                    }
                    else
                    {
                        // Appends the failure to ValidationResult and raises its change so that
                        // bound views show the error under Email.
                        ValidationResult.Errors.Add(new ValidationFailure("Email",
                            CoreResources.SettingsAccountEmailConflict));
                        RaisePropertyChanged(() => ValidationResult);
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    // The exception's own message is shown as an Email error; unlike LoadData,
                    // this does not navigate to login.
                    ValidationResult.Errors.Add(new ValidationFailure("Email", exception.Message));
                    RaisePropertyChanged(() => ValidationResult);
                }
                catch (HttpRequestException)
                {
                    // No connection or the server unreachable: the same message as a web error.
                    this.HandleWebException(null);
                }
            }

            // Runs after every outcome, including failed validation or a failed update, so
            // settings store whatever email is currently bound.
            _settings.Email = Email;
        }

        private void Logout()
        {
            // Empties the stored token; the push service is resolved from the container only at
            // logout.
            _settings.Token = string.Empty;

            var pushNotificationService = Mvx.Resolve<IPushNotificationService>();
            pushNotificationService.UnRegisterPushNotifications();

            ShowViewModel<LoginRegisterViewModel>();
        }

        public ICommand LogoutCommand
        {
            // Each read builds a new command wrapping Logout, and SaveCommand does the same for
            // Save.
            get { return new MvxCommand(Logout); }
        }

        public ICommand SaveCommand
        {
            get { return new MvxCommand(Save); }
        }
    }
}
