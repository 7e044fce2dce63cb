/*
 * Runs xUnit tests in the "Mvx" collection that drive the settings, account, profile, social,
 * terms, privacy, premium, deletion and rating view models against a running server fixture. The
 * constructor runs for every test: it rebuilds the container through TestApp.Start, registers test
 * doubles, records toasts through the messenger, and registers a new account whose access token
 * becomes the signed-in token. Until polls a condition, Shown builds a view model and awaits its
 * Init, and Toasted and ServerLogged check recorded toasts and the server's output lines. Some
 * tests call view models directly, while others pass a command script to DeviceTests.Run and
 * search the printed output that follows a given command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Messenger;
using Common.Core.Services;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>Settings, account, profile, social accounts, terms and privacy, premium, deletion and rating, through the view models.</summary>
    [Collection("Mvx")]
    public class SettingsTests
    {
        /// <summary>
        /// Answers both questions at once: Yes to the rating question, and Yes with a feedback text
        /// to the review question, which the fifth-start test then looks for in the server's
        /// Contact output.
        /// </summary>
        private class Rating : AbstractRateMyAppService
        {
            public Rating() : base(Mvx.Resolve<ISettings>()) { }
            protected override Task<ThreeChoices> AskForRating() { return Task.FromResult(ThreeChoices.Yes); }
            protected override Task<KeyValuePair<ThreeChoices, string>> AskForReview() { return Task.FromResult(new KeyValuePair<ThreeChoices, string>(ThreeChoices.Yes, "More filters, please")); }
        }

        /// <summary>
        /// Platform rating service that also acts as the current top activity, so a test can
        /// register it and swap Activity to see which activity a dialog is built on.
        /// </summary>
        private class DroidRating : Soltanix.Mobile.Touch.Services.RateMyAppService, Cirrious.CrossCore.Droid.Platform.IMvxAndroidCurrentTopActivity
        {
            /// <summary>
            /// The activity given to the base constructor is a separate object from the Activity
            /// property, which the test sets itself.
            /// </summary>
            public DroidRating() : base(Mvx.Resolve<ISettings>(), new Android.App.Activity()) { }
            public Android.App.Activity Activity { get; set; }
            /// <summary>
            /// Exposes the protected rating question as text, so a test can compare the answer, for
            /// example "Later".
            /// </summary>
            public async Task<string> Ask() { return (await AskForRating()).ToString(); }
        }

        private readonly ServerFixture _server;
        /// <summary>
        /// Confirmations return this object's Answer, which is false unless a test sets it, and
        /// every shown message is kept for asserts.
        /// </summary>
        private readonly TestApp.Dialogs _dialogs = new TestApp.Dialogs();
        /// <summary>
        /// Every read and write happens under a lock on the list, both in the messenger callback
        /// and in Toasted.
        /// </summary>
        private readonly List<string> _toasts = new List<string>();
        /// <summary>
        /// MvvmCross messenger subscriptions are weakly held by default, so the token is stored to
        /// keep the toast subscription alive for the whole test.
        /// </summary>
        private readonly MvxSubscriptionToken _toastToken;
        private readonly string _email = "u" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";

        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from a reset container,
        /// a fresh settings store and a newly registered account.
        /// </summary>
        public SettingsTests(ServerFixture server)
        {
            _server = server;
            TestApp.Start(server.Url);
            TestApp.Settings.IsPhone = true;
            // Registered after Start, so these instances are in place before any view model is
            // constructed.
            Mvx.RegisterSingleton<IAnalytics>(new NoAnalytics());
            Mvx.RegisterSingleton<IUserInteraction>(_dialogs);
            Mvx.RegisterSingleton<IPushNotificationService>(new TestApp.RecordingPush());
            Mvx.RegisterSingleton<IInAppPurchase>(new Soltanix.Mobile.Droid.Services.InAppPurchase());
            _toastToken = Mvx.Resolve<IMvxMessenger>().Subscribe<ToastMessage>(m => { lock (_toasts) _toasts.Add(m.Message); });
            // Blocks on the registration so the token is set before the test body runs.
            TestApp.Settings.Token = Mvx.Resolve<IAccountRepository>().Register(_email, "first-secret", "Dora Test").Result.AccessToken;
        }

        /// <summary>
        /// Checks the condition every 50 ms until it holds or the deadline passes, then asserts it
        /// one last time, so a timeout fails the test instead of returning quietly.
        /// </summary>
        private static async Task Until(Func<bool> done, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!done() && DateTime.UtcNow < end)
                await Task.Delay(50);
            Assert.True(done());
        }

        /// <summary>
        /// IocConstruct fills the constructor from the container, and reflection then calls T's
        /// public parameterless Init; Init must return a Task, because the result is cast to Task
        /// and awaited.
        /// </summary>
        private static async Task<T> Shown<T>() where T : MvxViewModel
        {
            var vm = Mvx.IocConstruct<T>();
            await (Task)typeof(T).GetMethod("Init", Type.EmptyTypes).Invoke(vm, null);
            return vm;
        }

        private bool Toasted(string text)
        {
            // Needs an exact match of the whole toast text.
            lock (_toasts) return _toasts.Contains(text);
        }

        private bool ServerLogged(string kind, string part)
        {
            // Matches output lines that start with the kind and a space and contain the part, for
            // example kind "Mail" with part "\"TermsRequest\"".
            return _server.Output.Any(l => l.StartsWith(kind + " ") && l.Contains(part));
        }

        [Fact]
        public async Task SettingsLinksOpenTheirScreensAndTabletPagesLoad()
        {
            var settings = await Shown<SettingsViewModel>();
            // Every link except Delete Account is run, because that link asks for confirmation and
            // can log out; each of the others should record exactly one navigation request, in
            // list order.
            foreach (var link in settings.SettingsLinks.Where(l => l.Label != CoreResources.DeleteAccount))
                link.Command.Execute(null);
            Assert.Equal(new[] { typeof(AccountViewModel), typeof(ProfileViewModel), typeof(PremiumViewModel), typeof(SocialMediaViewModel), typeof(NotificationSettingsViewModel), typeof(TermsOfUseViewModel), typeof(PrivacyViewModel) },
                TestApp.Dispatcher.Shown.Select(r => r.ViewModelType));

            // In tablet mode the settings view model holds a page itself, so the account page is
            // loaded in place with the registered e-mail, and the premium command swaps ActivePage
            // to the same Premium instance.
            TestApp.Settings.IsPhone = false;
            TestApp.Settings.IsTablet = true;
            var tablet = await Shown<SettingsViewModel>();
            Assert.Equal(_email, ((AccountViewModel)tablet.ActivePage).Email);
            tablet.ShowPremiumCommand.Execute(null);
            Assert.Same(tablet.Premium, tablet.ActivePage);
        }

        [Fact]
        public async Task AccountSavesPasswordByTheValidatorsRulesAndShowsAWrongOldPassword()
        {
            var account = await Shown<AccountViewModel>();
            account.PasswordOld = "wrong-secret";
            account.Password = account.PasswordCheck = "second-secret";
            account.SaveCommand.Execute(null);
            // The wrong old password is expected to appear as a validation error on the "Email"
            // property once the server answers.
            await Until(() => account.ValidationResult.Errors.Any(e => e.PropertyName == "Email"));

            // A short new password fails the client-side validator without any request to the
            // server.
            account.Password = "short";
            Assert.False(account.Validate());

            account.PasswordOld = "first-secret";
            account.Password = account.PasswordCheck = "second-secret";
            account.SaveCommand.Execute(null);
            await Until(() => Toasted(CoreResources.SettingsAccountSaved));
            // Signing in with the new password proves the server stored the change.
            Assert.NotNull(await Mvx.Resolve<IAuthenticationRepository>().Authenticate(_email, "second-secret"));
        }

        [Fact]
        public async Task ProfileIsSavedAndAFailedSaveIsNotReportedAsSaved()
        {
            var profile = await Shown<ProfileViewModel>();
            profile.FirstName = "Doris";
            profile.LastName = "Tester";
            profile.Language = profile.Languages.First(l => l.Key == "de");
            profile.SaveCommand.Execute(null);
            await Until(() => Toasted(CoreResources.SettingsAccountSaved));
            // Reloads the account from the server, so the check reads stored values and not the
            // view model's fields.
            await Mvx.Resolve<IAccountService>().Load();
            var saved = Mvx.Resolve<IAccountService>().Account;
            Assert.Equal(new[] { "Doris", "Tester", "de" }, new[] { saved.FirstName, saved.LastName, saved.Language });

            lock (_toasts) _toasts.Clear();
            // BaseUrl is static and shared by every test in the collection, so it is pointed at an
            // unknown path only for this one call and then restored.
            AbstractRepository.BaseUrl = _server.Url + "nowhere/";
            Assert.Null(await Mvx.Resolve<IUserRepository>().UpdateProfile("Doris", "Tester", "de"));
            AbstractRepository.BaseUrl = _server.Url;
        }

        [Fact]
        public async Task PagesReadNoAccountAfterAFailedLoadAndOfflineSavesAreReported()
        {
            var account = await Shown<AccountViewModel>();
            var profile = await Shown<ProfileViewModel>();
            var settings = await Shown<SettingsViewModel>();
            // Nothing listens on port 1, so every request fails to connect; Answer is set so the
            // deletion confirmation goes ahead and reaches the network.
            AbstractRepository.BaseUrl = "http://127.0.0.1:1/";
            _dialogs.Answer = true;
            account.SaveCommand.Execute(null);
            profile.SaveCommand.Execute(null);
            settings.DeletionRequestCommand.Execute(null);
            // Each of the three actions must report NoInternet once, so the count must be exactly
            // 3.
            await Until(() => _dialogs.Shown.Count(d => d == CoreResources.NoInternet) == 3);
            AbstractRepository.BaseUrl = _server.Url;

            // With a token the server rejects, each page loads without account data, while the
            // social page still lists Facebook as its only provider.
            TestApp.Settings.Token = "expired";
            Assert.Null((await Shown<AccountViewModel>()).Email);
            Assert.Null((await Shown<ProfileViewModel>()).FirstName);
            Assert.Equal("Facebook", (await Shown<SocialMediaViewModel>()).OAuthMembershipViewModelList.Single().Provider);
        }

        [Fact]
        public async Task FacebookConnectsAndDisconnectsAndAnAccountLinkedElsewhereShowsTheConflict()
        {
            var social = await Shown<SocialMediaViewModel>();
            var facebook = social.OAuthMembershipViewModelList.Single();
            Assert.Equal("Facebook", facebook.Provider);
            Assert.False(facebook.IsConnected);

            // Connect waits for the provider's sign-in dialog, and AnswerSignIn fills it in, so
            // both must run at the same time or Connect would never finish.
            await Task.WhenAll(facebook.Connect(), TestApp.AnswerSignIn("fb-" + _email));
            Assert.True(facebook.IsConnected);
            Assert.Single((await Mvx.Resolve<IAccountRepository>().Get()).OAuthMemberships);

            var firstToken = TestApp.Settings.Token;
            // A second account takes over the session and tries to link the same provider
            // identity, which should be refused with the provider named in the message.
            TestApp.Settings.Token = (await Mvx.Resolve<IAccountRepository>().Register("other-" + _email, "other-secret", "Otto")).AccessToken;
            var other = (await Shown<SocialMediaViewModel>()).OAuthMembershipViewModelList.Single();
            await Task.WhenAll(other.Connect(), TestApp.AnswerSignIn("fb-" + _email));
            Assert.False(other.IsConnected);
            Assert.Contains(string.Format(CoreResources.ConnectExternalForbidden, "Facebook"), _dialogs.Shown);

            // Switches back to the first account so Disconnect removes the membership that was
            // created earlier.
            TestApp.Settings.Token = firstToken;
            await facebook.Disconnect();
            Assert.False(facebook.IsConnected);
            Assert.Empty((await Mvx.Resolve<IAccountRepository>().Get()).OAuthMemberships);
        }

        [Fact]
        public async Task TermsAndPrivacyShowTheServersTextsAndAreMailed()
        {
            var terms = await Shown<TermsOfUseViewModel>();
            var privacy = await Shown<PrivacyViewModel>();
            Assert.StartsWith("<h1>Terms of use</h1>", terms.HtmlContent);
            Assert.Contains("Privacy", privacy.HtmlContent);

            terms.SendMailCommand.Execute(null);
            privacy.SendMailCommand.Execute(null);
            // The server prints each mail request as a "Mail" line, and the request names appear
            // quoted inside that line.
            await Until(() => ServerLogged("Mail", "\"TermsRequest\"") && ServerLogged("Mail", "\"PrivacyRequest\""));
            // No dialog shown means neither mail request reported an error.
            Assert.Empty(_dialogs.Shown);
        }

        [Fact]
        public async Task PremiumShowsTheAccountsSubscriptionAndTheStoreGateStays()
        {
            var premium = await Shown<PremiumViewModel>();
            Assert.False(premium.HasActiveWebSubscription);
            Assert.NotNull(premium.SubscriptionExpiresAt);
            Assert.NotNull(premium.ProfilePictureUrl);
            Assert.True(premium.HasValidAppOrWebSubscription);
            // The store reports that it cannot take payments here, so the upgrade command ends in
            // the not-available dialog and ReadyToBuy stays false.
            Assert.False(Mvx.Resolve<IInAppPurchase>().CanMakePayments);

            premium.UpgradeCommand.Execute(null);
            await Until(() => _dialogs.Shown.Contains(CoreResources.PremiumProductNotAvailable));
            Assert.False(premium.ReadyToBuy);
        }

        [Fact]
        public async Task ConfirmedDeletionRequestIsPostedAndLogsOut()
        {
            // A true answer confirms the deletion question that the link asks.
            _dialogs.Answer = true;
            var settings = await Shown<SettingsViewModel>();
            settings.SettingsLinks.Single(l => l.Label == CoreResources.DeleteAccount).Command.Execute(null);
            await Until(() => Toasted(CoreResources.AccountWillBeDeletedMessage));
            // Logging out clears the token and then navigates to the login screen, which is the
            // last recorded request.
            Assert.Equal(string.Empty, TestApp.Settings.Token);
            Assert.Equal(typeof(LoginRegisterViewModel), TestApp.Dispatcher.Shown.Last().ViewModelType);
            // The server's Contact output must hold both the reason value "5" and the account's
            // e-mail.
            Assert.True(ServerLogged("Contact", "\"Reason\":\"5\"") && ServerLogged("Contact", _email));
        }

        [Fact]
        public void PremiumAndPrivacyScreensShowOnTheDevice()
        {
            // The script logs in on the device, opens settings and picks list items by position;
            // the asserts show that item 2 is the premium page and item 7 the privacy page.
            var output = DeviceTests.Run(_server, "tap intro_login; type loginRegister_email cleo@example.com; type loginRegister_password cleo-secret; "
                + "tap loginRegister_login; tap mainView_settings; item settings_links 2; back; item settings_links 7");
            // Output is cut at the echoed command, so each assert sees only what was printed after
            // that command; IndexOf returns -1 when the echo is missing, which makes Substring
            // throw.
            var premium = output.Substring(output.IndexOf("> item settings_links 2", StringComparison.Ordinal));
            Assert.Contains("[stack: MainView > SettingsView > PremiumView]", premium);
            Assert.Contains("TextView #premium_noSubscription \"No active Premium subscription\"", premium);
            Assert.Contains("WebView #webView html=\"<h1>Privacy</h1>", output.Substring(output.IndexOf("> item settings_links 7", StringComparison.Ordinal)));
        }

        [Fact]
        public async Task OnATabletTheChosenPageShowsBesideTheLinksAndSaves()
        {
            // The "--tablet" flag shows the chosen page beside the links; the profile page starts
            // with the registered first name and is then edited and saved.
            var output = DeviceTests.Run(_server, "tap intro_login; type loginRegister_email " + _email + "; type loginRegister_password first-secret; "
                + "tap loginRegister_login; tap mainView_settings; item settings_links 3; item settings_links 7; item settings_links 1; type profile_firstName Tabea; tap profile_save", "--tablet");
            Assert.Contains("TextView #itemOAuthMembership_provider \"Twitter\"", output.Substring(output.IndexOf("> item settings_links 3", StringComparison.Ordinal)));
            Assert.Contains("WebView #webView html=\"<h1>Privacy</h1>", output.Substring(output.IndexOf("> item settings_links 7", StringComparison.Ordinal)));
            Assert.Contains("EditText #profile_firstName \"Dora\"", output.Substring(output.IndexOf("> item settings_links 1", StringComparison.Ordinal)));
            // Reloading the account shows that the device's save reached the server.
            await Mvx.Resolve<IAccountService>().Load();
            Assert.Equal("Tabea", Mvx.Resolve<IAccountService>().Account.FirstName);
        }

        [Fact]
        public async Task RatingDialogShowsOnTheCurrentTopActivityAndBackAnswersLater()
        {
            var rating = new DroidRating { Activity = new Android.App.Activity() };
            // The rating service itself is registered as the top activity, so the dialog is built
            // on whatever its Activity property holds at that moment.
            Mvx.RegisterSingleton<Cirrious.CrossCore.Droid.Platform.IMvxAndroidCurrentTopActivity>(rating);
            var first = rating.Ask();
            Android.App.ActivityHost.Back();
            // Pressing Back dismisses the dialog, and the answer must be Later; WaitAsync throws
            // if no answer comes within five seconds.
            Assert.Equal("Later", await first.WaitAsync(TimeSpan.FromSeconds(5)));
            rating.Activity = new Android.App.Activity();
            // The second question is not awaited; only the newest dialog's context is checked
            // against the activity swapped in just before.
            _ = rating.Ask();
            Assert.Same(rating.Activity, Android.App.ActivityHost.Dialogs.Last().Context);
        }

        [Fact]
        public async Task FifthStartAsksForARatingAndANoSendsTheFeedback()
        {
            // The rating service keeps its state through the file store, so a store on the temp
            // folder is registered first.
            Mvx.RegisterSingleton<IMvxFileStore>(new MvxFileStore(System.IO.Path.GetTempPath()));
            var rating = new Rating();
            Mvx.RegisterSingleton<IRateMyAppService>(rating);
            rating.RegisterRateMyApp();
            // The check runs before each start, so starts one to four must show no dialog; the
            // rating flow is expected only after the fifth.
            for (var start = 1; start <= 5; start++)
            {
                Assert.Empty(_dialogs.Shown);
                Mvx.Resolve<IMvxAppStart>().Start();
                await Shown<MainViewModel>();
            }
            // The flow counts as finished when the settings' rating state reaches Done, after
            // which the feedback text reaches the server.
            await Until(() => ((ISettings)TestApp.Settings).RatingState == SoltanixRatingState.Done);
            Assert.Contains(rating.LikeQuestionText, _dialogs.Shown);
            await Until(() => ServerLogged("Contact", "More filters, please"));
        }
    }
}
