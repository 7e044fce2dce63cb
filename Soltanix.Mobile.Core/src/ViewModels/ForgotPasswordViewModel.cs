/*
 * View model for the password reset page. It validates the entered email and asks the
 * authentication repository to send a reset. The answer becomes either WasSent or an unknown-email
 * validation error. IsLoading is set around the request, and request failures go to the shared
 * unauthorized and web error handlers.
 */
using System;
using System.Net;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.ViewModels;
using FluentValidation;
using FluentValidation.Results;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels;
using System.Windows.Input;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class ForgotPasswordViewModel : BasePageViewModel
    {
        private readonly IAuthenticationRepository _authenticationRepository;
        private readonly ISettings _settings;

        public ForgotPasswordViewModel(
            IAnalytics analytics,
            IAuthenticationRepository authenticationRepository,
            ISettings settings)
            : base(analytics)
        {
            // The validator comes from the MvvmCross container, not from the constructor
            // parameters.
            Validator = Mvx.Resolve<IValidator<ForgotPasswordViewModel>>();

            _authenticationRepository = authenticationRepository;
            _settings = settings;
        }

        public void Init()
        {
            Analytics.TrackPageView(this);
        }

        #region Observables

        private String _email;

        public String Email
        {
            get { return _email; }
            set { SetProperty(ref _email, value); }
        }

        private bool _wasSent;

        public bool WasSent
        {
            get { return _wasSent; }
            set { SetProperty(ref _wasSent, value); }
        }

        #endregion

        #region Commands

        /// <summary>
        /// async void, so every failure of the request is caught here. The unknown-email error is
        /// added only when the server answered.
        /// </summary>
        private async void Send()
        {
            if (this.Validate())
            {
                IsLoading = true;

                // Stays null when the request throws, so in that case neither the unknown-email
                // error nor WasSent is set.
                bool? result = null;

                try
                {
                    result = await _authenticationRepository.PasswordLost(Email);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Moves to the login/register page only when the handler returns true.
                    if (this.HandleUnauthorizedAccess(ex))
                        ShowViewModel<LoginRegisterViewModel>();
                }
                catch (WebException ex)
                {
                    this.HandleWebException(ex);
                }
                catch (Exception)
                {
                    // A timeout or refused connection arrives as another exception type: the same
                    // message as a web error.
                    this.HandleWebException(null);
                }

                // None of the catches rethrows, so this runs once the request ends either way and
                // the loading state is cleared.
                IsLoading = false;

                // False means the server answered that the email is unknown. The property change
                // is raised because adding to the Errors list alone does not notify bound views.
                if (result == false)
                {
                    ValidationResult.Errors.Add(new ValidationFailure("Email", CoreResources.ForgotPasswordViewModel_UnknownEmail));
                    RaisePropertyChanged(() => ValidationResult);
                }

                WasSent = result == true;
            }

            // Saved whether or not validation passed, so the last entered address is remembered.
            _settings.Email = Email;
        }

        protected override void NavigateBack(Object sender)
        {
            // Going back from this page always opens the login/register page.
            ShowViewModel<LoginRegisterViewModel>();
        }

        public ICommand SendCommand
        {
            get { return new MvxCommand(Send); }
        }

        #endregion
    }
}
