/*
 * Drives the sign-in, registration, forgotten-password, provider sign-in and logout view models
 * end to end against the local API server that ServerFixture starts. The constructor replaces the
 * IoC singletons for analytics, dialogs and push so the tests can observe what the view models do.
 * Each test builds a view model with Mvx.IocConstruct, runs a command whose work carries on after
 * Execute returns, and polls through Run until the dispatcher records a navigation or the view
 * model shows validation errors. Settings and the dispatcher are static state on TestApp, set up
 * again by TestApp.Start because xUnit builds a new instance for every test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>Sign in, register, forgotten password, provider sign-in and log out (issue 5) through the view models.</summary>
    [Collection("Mvx")]
    public class LoginTests
    {
        /// <summary>
        /// The push service registered for the current test; the logout test reads its Unregistered
        /// count to check each sign-out path.
        /// </summary>
        private readonly TestApp.RecordingPush _push;

        public LoginTests(ServerFixture server)
        {
            TestApp.Start(server.Url);
            TestApp.Settings.IsPhone = true;
            // These registrations come after TestApp.Start, so they are in place before any test
            // constructs a view model.
            Mvx.RegisterSingleton<IAnalytics>(new NoAnalytics());
            Mvx.RegisterSingleton<IUserInteraction>(new TestApp.Dialogs());
            _push = new TestApp.RecordingPush();
            Mvx.RegisterSingleton<IPushNotificationService>(_push);
        }

        [Fact]
        public async Task RegisterOpensMainAndKeepsTokenAndATakenEmailShowsTheEmailError()
        {
            var vm = LoginRegister(LoginRegisterState.Register, "dora@example.com", "dora-secret");
            vm.Username = "dora";
            vm.EulaAccepted = true;
            // Registration counts as done once any MainViewModel navigation is recorded; the token
            // it leaves in settings is checked next.
            await Run(vm.RegisterCommand, () => Shown(typeof(MainViewModel)));
            Assert.False(string.IsNullOrEmpty(TestApp.Settings.Token));
            // With a token saved, starting the app again must land on MainViewModel.
            Mvx.Resolve<IMvxAppStart>().Start();
            Assert.Equal(typeof(MainViewModel), TestApp.Dispatcher.Shown.Last().ViewModelType);

            // Clearing the token signs out, so the second registration with the same e-mail must
            // be refused with an error tied to the Email property.
            TestApp.Settings.Token = "";
            var again = LoginRegister(LoginRegisterState.Register, "dora@example.com", "dora-secret");
            again.Username = "dora";
            again.EulaAccepted = true;
            // A failed command navigates nowhere, so the wait is for loading to end with at least
            // one error.
            await Run(again.RegisterCommand, () => !again.IsLoading && again.ValidationResult.Errors.Count > 0);
            Assert.Equal(CoreResources.LoginRegisterEmailError, again.ValidationResult.Errors.Single(e => e.PropertyName == "Email").ErrorMessage);
        }

        [Fact]
        public async Task LoginWithAWrongPasswordShowsThePasswordErrorAndRemembersTheEmail()
        {
            var vm = LoginRegister(LoginRegisterState.Login, "ben@example.com", "wrong-password");
            // A wrong password yields exactly one error, and the e-mail is saved to settings even
            // though sign-in failed.
            await Run(vm.LoginCommand, () => !vm.IsLoading && vm.ValidationResult.Errors.Count > 0);
            Assert.Equal(CoreResources.LoginRegisterPasswordError, vm.ValidationResult.Errors.Single().ErrorMessage);
            Assert.Equal("ben@example.com", TestApp.Settings.Email);

            // The same view model is retried with the right password and must now reach
            // MainViewModel.
            vm.Password = "ben-secret";
            await Run(vm.LoginCommand, () => Shown(typeof(MainViewModel)));
            Assert.False(string.IsNullOrEmpty(TestApp.Settings.Token));
        }

        [Fact]
        public async Task ForgottenPasswordIsSentForAKnownEmailOnly()
        {
            var vm = Mvx.IocConstruct<ForgotPasswordViewModel>();
            vm.Email = "nobody@example.com";
            // An address the server does not know gives exactly one validation error and no send.
            await Run(vm.SendCommand, () => !vm.IsLoading && vm.ValidationResult.Errors.Count > 0);
            Assert.Equal(CoreResources.ForgotPasswordViewModel_UnknownEmail, vm.ValidationResult.Errors.Single().ErrorMessage);

            // The address is registered straight through the repository so the next send finds a
            // known e-mail.
            await Mvx.Resolve<Soltanix.Mobile.Core.Data.IAccountRepository>().Register("eve+clips@example.com", "eve-secret", "Eve");
            vm.Email = "eve+clips@example.com";
            await Run(vm.SendCommand, () => vm.WasSent);

            // Pointing the static base URL at port 1 on loopback makes the request fail to
            // connect; the view model must show the no-internet dialog and clear IsLoading.
            Soltanix.Mobile.Core.Data.AbstractRepository.BaseUrl = "http://127.0.0.1:1/";
            await Run(vm.SendCommand, () => ((TestApp.Dialogs)Mvx.Resolve<IUserInteraction>()).Shown.Contains(CoreResources.NoInternet));
            Assert.False(vm.IsLoading);
        }

        [Fact]
        public async Task ProviderSignInOpensMainAndEachOfferedProviderHasItsClientIdAndRedirect()
        {
            var vm = LoginRegister(LoginRegisterState.Login, null, null);
            // The answer to the sign-in page starts before the command so the pending provider
            // login is answered with this account; it is awaited afterwards so its failures
            // surface.
            var page = TestApp.AnswerSignIn("eve@example.com");
            await Run(vm.LoginRegisterFacebookCommand, () => Shown(typeof(MainViewModel)));
            await page;
            Assert.False(string.IsNullOrEmpty(TestApp.Settings.Token));
            Assert.Equal("eve@example.com", TestApp.Settings.Email);

            // The per-provider lookups are called through the ICoreSettings interface.
            ICoreSettings settings = TestApp.Settings;
            foreach (var provider in new[] { OAuthProvider.Facebook, OAuthProvider.Microsoft, OAuthProvider.Google, OAuthProvider.Dropbox, OAuthProvider.Instagram })
            {
                Assert.False(string.IsNullOrEmpty(settings.GetOAuthClientId(provider)));
                Assert.False(string.IsNullOrEmpty(settings.GetOAuthRedirectUrl(provider)));
            }
        }

        [Fact]
        public async Task LogoutAndAnExpiredSessionClearTheTokenUnregisterPushAndShowLogin()
        {
            var vm = LoginRegister(LoginRegisterState.Login, "anna@example.com", "anna-secret");
            await Run(vm.LoginCommand, () => Shown(typeof(MainViewModel)));

            // Logout clears the token to an empty string, unregisters push once and shows login; a
            // restart with no token then opens IntroViewModel.
            Mvx.IocConstruct<SettingsViewModel>().LogoutCommand.Execute(null);
            Assert.Equal("", TestApp.Settings.Token);
            Assert.Equal(1, _push.Unregistered);
            Assert.Equal(typeof(LoginRegisterViewModel), TestApp.Dispatcher.Shown.Last().ViewModelType);
            Mvx.Resolve<IMvxAppStart>().Start();
            Assert.Equal(typeof(IntroViewModel), TestApp.Dispatcher.Shown.Last().ViewModelType);

            // An expired token makes the server call in SettingsViewModel.Init fail as
            // unauthorized, which takes the same sign-out path, so Unregistered reaches 2.
            TestApp.Settings.Token = "expired-token";
            await Mvx.IocConstruct<SettingsViewModel>().Init();
            Assert.Equal("", TestApp.Settings.Token);
            Assert.Equal(2, _push.Unregistered);
            Assert.Equal(typeof(LoginRegisterViewModel), TestApp.Dispatcher.Shown.Last().ViewModelType);
        }

        /// <summary>
        /// Builds a LoginRegisterViewModel in the given mode with the credentials preset; the
        /// provider test passes null for both.
        /// </summary>
        private static LoginRegisterViewModel LoginRegister(LoginRegisterState state, string email, string password)
        {
            var vm = Mvx.IocConstruct<LoginRegisterViewModel>();
            vm.Init(state);
            vm.Email = email;
            vm.Password = password;
            return vm;
        }

        private static bool Shown(Type viewModel)
        {
            // Searches the whole navigation history, not only the last entry.
            return TestApp.Dispatcher.Shown.Any(r => r.ViewModelType == viewModel);
        }

        /// <summary>Runs an async-void command and waits until its result shows.</summary>
        private static async Task Run(ICommand command, Func<bool> done)
        {
            // Execute returns before the command's async work ends, so done is polled every 10 ms
            // for at most 500 tries (about 5 s); the final assert fails the test on timeout.
            command.Execute(null);
            for (var i = 0; i < 500 && !done(); i++)
                await Task.Delay(10);
            Assert.True(done());
        }
    }
}
