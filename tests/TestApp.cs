/*
 * Sets up the app for tests by resetting the MvvmCross container and registering in-memory
 * settings, a recording dispatcher, a silent trace, a top activity and the app's OAuth login
 * before App.Initialize runs. The API and OAuth addresses come from environment variables that
 * Start sets, with the OAuth address derived from the API one. A static constructor starts one
 * background thread that pumps the Android activity host, so work posted to the device thread
 * runs. Nested classes record dialogs, navigation requests and push registrations for asserts, and
 * AnswerSignIn finds the provider's sign-in dialog and fills it in on the pump thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Common.Core.Services.OAuth;
using Common.Droid.Services.OAuth;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>The portable core joined by App, on in-memory settings, with the app's provider sign-in on the Android stand-in.</summary>
    public static class TestApp
    {
        /// <summary>The device's main thread, where the Android stand-in runs what the app posts to it.</summary>
        static TestApp()
        {
            // Runs once per process; the thread is a background thread so it does not keep the
            // process alive, and it pumps without a timeout.
            new Thread(() => ActivityHost.Pump(Timeout.Infinite)) { IsBackground = true }.Start();
        }
        public class MemorySettings : AbstractSettings
        {
            /// <summary>
            /// Keys without a saved value read as null.
            /// </summary>
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
            /// <summary>
            /// A public field, so a test can change the client id the API sees.
            /// </summary>
            public string ClientId = "tests";
            protected override string GetSetting(string key) { string v; return _values.TryGetValue(key, out v) ? v : null; }
            protected override void SaveSetting(string key, string value) { _values[key] = value; }
            public override string ApiClientId { get { return ClientId; } }
            public override string ApiClientSecret { get { return "tests-secret"; } }
        }

        public class RecordingDispatcher : IMvxViewDispatcher
        {
            public readonly List<MvxViewModelRequest> Shown = new List<MvxViewModelRequest>();
            /// <summary>
            /// Records every request and reports success without showing any view.
            /// </summary>
            public bool ShowViewModel(MvxViewModelRequest request) { Shown.Add(request); return true; }
            public bool ChangePresentation(MvxPresentationHint hint) { return true; }
        }

        private class NoTrace : IMvxTrace
        {
            public void Trace(MvxTraceLevel level, string tag, string message) { }
            public void Trace(MvxTraceLevel level, string tag, string message, params object[] args) { }
        }

        /// <summary>Dialogs answered with Answer; the messages shown are kept.</summary>
        public class Dialogs : IUserInteraction
        {
            public bool Answer;
            public readonly List<string> Shown = new List<string>();
            public void Alert(string message, Action done = null, string title = "", string okButton = "OK") { Shown.Add(message); }
            public Task AlertAsync(string message, string title = "", string okButton = "OK") { Shown.Add(message); return Task.CompletedTask; }
            /// <summary>
            /// Returns Answer for every confirmation, so confirmations are declined unless a test
            /// sets Answer to true.
            /// </summary>
            public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel") { Shown.Add(message); return Task.FromResult(Answer); }
        }

        /// <summary>Counts push registrations in place of GCM.</summary>
        public class RecordingPush : AbstractPushNotificationService
        {
            /// <summary>
            /// Incremented on each call; nothing else is done.
            /// </summary>
            public int Registered, Unregistered;
            public RecordingPush() : base(Settings) { }
            public override Task RegisterPushNotifications() { Registered++; return Task.CompletedTask; }
            public override Task UnRegisterPushNotifications() { Unregistered++; return Task.CompletedTask; }
        }

        /// <summary>Always answers the rating question with later.</summary>
        public class NoRating : AbstractRateMyAppService
        {
            public NoRating() : base(Settings) { }
            protected override Task<ThreeChoices> AskForRating() { return Task.FromResult(ThreeChoices.Later); }
            protected override Task<KeyValuePair<ThreeChoices, string>> AskForReview() { return Task.FromResult(new KeyValuePair<ThreeChoices, string>(ThreeChoices.Later, null)); }
        }

        private class TopActivity : IMvxAndroidCurrentTopActivity
        {
            /// <summary>
            /// One activity per instance, created when the instance is constructed.
            /// </summary>
            public Activity Activity { get; } = new Activity();
        }

        /// <summary>Answers the provider's sign-in page of the app's OAuthLogin with the account's e-mail, once the page shows.</summary>
        public static async Task AnswerSignIn(string email)
        {
            AlertDialog page = null;
            // Polls up to 500 times at 10 ms, about five seconds, for the newest AlertDialog;
            // Start clears the dialogs so an earlier test's dialog is not picked up.
            for (var i = 0; i < 500 && (page = ActivityHost.Dialogs.OfType<AlertDialog>().LastOrDefault()) == null; i++)
                await Task.Delay(10);
            Assert.NotNull(page);
            // The text is set and the positive button clicked on the pump thread, where the host
            // runs work posted to it.
            ActivityHost.Post(() => { ((EditText)page.View).Text = email; page.Click(AlertDialog.ButtonPositive); });
        }

        /// <summary>
        /// Null until the first Start, and replaced by each Start.
        /// </summary>
        public static MemorySettings Settings { get; private set; }
        public static RecordingDispatcher Dispatcher { get; private set; }

        public static void Start(string apiUrl = null)
        {
            // The reset drops every singleton from the previous test before anything is registered
            // again.
            Mvx.Reset();
            ActivityHost.Dialogs.Clear();
            Environment.SetEnvironmentVariable("SOLTANIX_API_URL", apiUrl);
            Environment.SetEnvironmentVariable("SOLTANIX_OAUTH_URL", apiUrl == null ? null : apiUrl + "oauth/");
            Settings = new MemorySettings();
            Dispatcher = new RecordingDispatcher();
            Mvx.RegisterSingleton<ISettings>(Settings);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(Dispatcher);
            Mvx.RegisterSingleton<IMvxTrace>(new NoTrace());
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(new TopActivity());
            Mvx.RegisterSingleton<IOAuthLogin>(new OAuthLogin(Settings));
            // The messenger plugin and every registration above come before App.Initialize, so
            // they are already in the container when the app initializes.
            Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
            new App().Initialize();
        }
    }
}
