/*
 * Exercises the portable core after TestApp.Start by resolving the app-start object and a login
 * view model from the Mvx container, then checking what the recording dispatcher received and how
 * the validator reports errors. One test runs the start sequence twice, before and after a token
 * is stored, and the other walks one view model from login mode into register mode.
 */
using System.Collections.Generic;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Common.Core.Services;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>The portable core as App joins it, without the Android host.</summary>
    [Collection("Mvx")]
    public class CoreStartTests
    {
        /// <summary>
        /// Returns the shared settings and dispatcher that TestApp.Start prepared, so the test
        /// reads exactly the state this start produced.
        /// </summary>
        private static (ISettings, TestApp.RecordingDispatcher) StartApp()
        {
            TestApp.Start();
            return (TestApp.Settings, TestApp.Dispatcher);
        }

        [Fact]
        public void AppStartShowsIntroWithoutTokenAndMainWithOne()
        {
            var (settings, dispatcher) = StartApp();
            Mvx.Resolve<IMvxAppStart>().Start();
            settings.Token = "abc";
            Mvx.Resolve<IMvxAppStart>().Start();
            // Each Start shows one view model. The first, with no token, shows the intro, and the
            // second, after "abc" is stored, shows the main screen.
            Assert.Equal(new[] { typeof(IntroViewModel), typeof(MainViewModel) }, dispatcher.Shown.Select(r => r.ViewModelType));
            // Both Start calls are counted, so StartCount goes from zero to 2.
            Assert.Equal(2, settings.StartCount);
        }

        [Fact]
        public void LoginRegisterValidatorSkipsRegisterRulesWhenLoggingIn()
        {
            StartApp();
            Mvx.RegisterSingleton<IAnalytics>(new NoAnalytics());
            var vm = Mvx.IocConstruct<LoginRegisterViewModel>();
            vm.Email = "not-a-mail";
            vm.Password = "short";
            vm.ActiveState = LoginRegisterState.Login;
            Assert.False(vm.Validate());
            // In login mode only the email and password rules report, so no Username or
            // EulaAccepted error appears even though both are unset.
            Assert.Equal(new[] { "Email", "Password" }, vm.ValidationResult.Errors.Select(e => e.PropertyName));

            vm.Email = "a@b.example";
            vm.Password = "longenough";
            Assert.True(vm.Validate());

            vm.ActiveState = LoginRegisterState.Register;
            vm.Username = "x";
            Assert.False(vm.Validate());
            // Register mode adds the username and EULA rules, while the email and password fixed
            // above stay valid.
            Assert.Equal(new[] { "Username", "EulaAccepted" }, vm.ValidationResult.Errors.Select(e => e.PropertyName));
        }
    }
}
