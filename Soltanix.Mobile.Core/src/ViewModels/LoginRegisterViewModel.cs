/*
 * Drives a combined login and registration page whose visible form is chosen by ActiveState, which
 * Init sets from the navigation parameter. Login and Register call Validate() first, then call the
 * authentication or account repository, store the returned token in settings and replace this page
 * with the main page. An unauthorized response becomes a field error in ValidationResult. External
 * sign-in first gets an OAuth model from the login service, then exchanges it for a token.
 * IsLoading is set around each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Common.Core.ViewModels;
using FluentValidation;
using FluentValidation.Results;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class LoginRegisterViewModel : BasePageViewModel
    {
        private readonly IAuthenticationRepository _authenticationRepository;
        private readonly IAccountRepository _accountRepository;
        private readonly ISettings _settings;
        private readonly IOAuthLogin _oAuthLogin;

        private string _email;
        private string _username;
        private string _password;
        private bool _eulaAccepted;
        private LoginRegisterState _activeState;

        public LoginRegisterViewModel(IAnalytics analytics, IAuthenticationRepository authenticationRepository, IAccountRepository accountRepository, ISettings settings, IOAuthLogin oAuthLogin)
            : base(analytics)
        {
            // The validator comes from the MvvmCross container rather than from the constructor
            // parameters, so it has to be registered before this view model is created.
            Validator = Mvx.Resolve<IValidator<LoginRegisterViewModel>>();
            _authenticationRepository = authenticationRepository;
            _accountRepository = accountRepository;
            _settings = settings;
            _oAuthLogin = oAuthLogin;
        }

        /// <summary>
        /// Receives the state sent by IntroViewModel's navigation; assigning through ActiveState
        /// raises the notifications that pick the visible form.
        /// </summary>
        public void Init(LoginRegisterState activeState)
        {
            ActiveState = activeState;
            Analytics.TrackPageView(this);
        }

        public string Email { get { return _email; } set { SetProperty(ref _email, value, () => Email); } }

        public string Username { get { return _username; } set { SetProperty(ref _username, value, () => Username); } }

        public string Password { get { return _password; } set { SetProperty(ref _password, value, () => Password); } }

        public bool EulaAccepted { get { return _eulaAccepted; } set { SetProperty(ref _eulaAccepted, value, () => EulaAccepted); } }

        public LoginRegisterState ActiveState
        {
            get { return _activeState; }
            set
            {
                _activeState = value;

                // The three derived properties all read _activeState, so each must be notified
                // here or the bound switch and form visibility would go stale.
                RaisePropertyChanged(() => ActiveState);
                RaisePropertyChanged(() => ActiveStatePair);
                RaisePropertyChanged(() => LoginVisible);
                RaisePropertyChanged(() => RegisterVisible);
            }
        }

        public KeyValuePair<int, string> ActiveStatePair
        {
            // Finds the switch entry whose key is the state's integer value; for a state missing
            // from States, FirstOrDefault yields a pair with key 0 and null text.
            get { return States.FirstOrDefault(p => p.Key == (int)_activeState); }

            set
            {
                var newState = (LoginRegisterState)value.Key;
                // Returns early when the switch reports the state that is already active, so a
                // binding that echoes the same value raises no further notifications.
                if (newState == _activeState) return;
                ActiveState = newState;
            }
        }

        public Dictionary<int, string> States
        {
            get
            {
                // A new dictionary is built on each read; its keys are the enum values cast to
                // int, which the ActiveStatePair setter casts back.
                return new Dictionary<int, string>
                {
                    {(int) LoginRegisterState.Login, CoreResources.LoginRegisterLoginSwitch},
                    {(int) LoginRegisterState.Register, CoreResources.LoginRegisterRegisterSwitch}
                };
            }
        }

        public bool LoginVisible { get { return _activeState == LoginRegisterState.Login; } }

        public bool RegisterVisible { get { return _activeState == LoginRegisterState.Register; } }

        private async void Login()
        {
            IsLoading = true;

            // When validation fails, no request is made and only the email saving and spinner
            // reset below run.
            if (Validate())
            {
                try
                {
                    _settings.Token = await _authenticationRepository.Authenticate(Email, Password);
                    // Cleared before navigating so the busy indicator is off when the main page
                    // opens; the reset at the end covers the failure paths.
                    IsLoading = false;
                    ShowViewModel<MainViewModel>();
                    Close(this);
                }
                catch (UnauthorizedAccessException)
                {
                    // A rejected sign-in is shown as a password field error, and the explicit
                    // notification makes bindings re-read ValidationResult after its Errors list
                    // changes.
                    ValidationResult.Errors.Add(new ValidationFailure(CoreResources.Password,
                        CoreResources.LoginRegisterPasswordError));
                    RaisePropertyChanged(() => ValidationResult);
                }
                catch (WebException exception)
                {
                    this.HandleWebException(exception);
                }
            }
            // The entered email is stored whether or not sign-in succeeded, as long as it is not
            // blank.
            if (!string.IsNullOrWhiteSpace(Email))
            {
                _settings.Email = Email;
            }

            IsLoading = false;
        }

        private async void Register()
        {
            IsLoading = true;

            if (Validate())
            {
                try
                {
                    // The account's access token is stored the same way a login token is, so the
                    // user lands signed in.
                    var account = await _accountRepository.Register(Email, Password, Username);

                    _settings.Token = account.AccessToken;
                    IsLoading = false;
                    ShowViewModel<MainViewModel>();
                    Close(this);
                }
                catch (UnauthorizedAccessException)
                {
                    // Here an unauthorized response is reported against the email field rather
                    // than the password.
                    ValidationResult.Errors.Add(new ValidationFailure(CoreResources.Email,
                        CoreResources.LoginRegisterEmailError));
                    RaisePropertyChanged(() => ValidationResult);
                }
                catch (WebException exception)
                {
                    this.HandleWebException(exception);
                }
            }
            if (!string.IsNullOrWhiteSpace(Email))
            {
                _settings.Email = Email;
            }

            IsLoading = false;
        }

        private async void LoginRegisterExternal(OAuthProvider authenticationProvider)
        {
            IsLoading = true;

            OAuthLoginModel model = await _oAuthLogin.Login(authenticationProvider);
            // When the OAuth login yields null, the try block is skipped and only the spinner is
            // reset.
            if (model != null)
                try
                {
                    _settings.Token = await _authenticationRepository.AuthenticateExternal(model);
                    // Unlike the form paths, the stored email comes from the provider's model and
                    // is saved only after the token exchange succeeds.
                    _settings.Email = model.EMail;
                    ShowViewModel<MainViewModel>();
                    Close(this);
                }
                catch (UnauthorizedAccessException exception)
                {
                    if (this.HandleUnauthorizedAccess(exception))
                    {
                        // Reached only when the handler returns true; no activeState is passed.
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                }
                catch (WebException exception)
                {
                    this.HandleWebException(exception);
                }

            IsLoading = false;
        }

        public ICommand LoginCommand { get { return new MvxCommand(Login); } }

        public ICommand RegisterCommand { get { return new MvxCommand(Register); } }

        public ICommand ForgotPasswordCommand { get { return new MvxCommand(() => ShowViewModel<ForgotPasswordViewModel>()); } }

        /// <summary>
        /// The five provider commands differ only in the OAuthProvider they pass to
        /// LoginRegisterExternal.
        /// </summary>
        public ICommand LoginRegisterMicrosoftCommand { get { return new MvxCommand(() => LoginRegisterExternal(OAuthProvider.Microsoft)); } }

        public ICommand LoginRegisterFacebookCommand { get { return new MvxCommand(() => LoginRegisterExternal(OAuthProvider.Facebook)); } }

        public ICommand GoogleAuthCommand { get { return new MvxCommand(() => LoginRegisterExternal(OAuthProvider.Google)); } }

        public ICommand DropboxAuthCommand { get { return new MvxCommand(() => LoginRegisterExternal(OAuthProvider.Dropbox)); } }

        public ICommand InstagramAuthCommand { get { return new MvxCommand(() => LoginRegisterExternal(OAuthProvider.Instagram)); } }
    }
}
