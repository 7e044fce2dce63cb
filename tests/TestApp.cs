using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Common.Core.Services.OAuth;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;

namespace Soltanix.Tests
{
    /// <summary>The portable core joined by App, on in-memory settings, without the Android host.</summary>
    public static class TestApp
    {
        public class MemorySettings : AbstractSettings
        {
            private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
            public string ClientId = "tests";
            protected override string GetSetting(string key) { string v; return _values.TryGetValue(key, out v) ? v : null; }
            protected override void SaveSetting(string key, string value) { _values[key] = value; }
            public override string ApiClientId { get { return ClientId; } }
            public override string ApiClientSecret { get { return "tests-secret"; } }
        }

        public class RecordingDispatcher : IMvxViewDispatcher
        {
            public readonly List<MvxViewModelRequest> Shown = new List<MvxViewModelRequest>();
            public bool ShowViewModel(MvxViewModelRequest request) { Shown.Add(request); return true; }
            public bool ChangePresentation(MvxPresentationHint hint) { return true; }
        }

        private class NoTrace : IMvxTrace
        {
            public void Trace(MvxTraceLevel level, string tag, Func<string> message) { }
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
            public void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel") { Shown.Add(message); answer(Answer); }
            public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel") { Shown.Add(message); return Task.FromResult(Answer); }
        }

        /// <summary>Counts push registrations in place of GCM.</summary>
        public class RecordingPush : AbstractPushNotificationService
        {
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

        /// <summary>Signs in at the provider stand-in as Email (implicit grant), as the device's OAuthLogin does.</summary>
        public class ProviderLogin : IOAuthLogin
        {
            public string Email = "anna@example.com";
            public async Task<OAuthLoginModel> Login(OAuthProvider provider)
            {
                using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
                {
                    var answer = await client.GetAsync(AbstractRepository.BaseUrl + "oauth/" + provider + "/authorize?response_type=token&client_id=tests&redirect_uri=http://127.0.0.1/cb&login_hint=" + Email);
                    var values = answer.Headers.Location.Fragment.TrimStart('#').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
                    return new OAuthLoginModel { Id = values["user_id"], Token = values["access_token"], Provider = provider, EMail = Email };
                }
            }
            public Task<bool> Disconnect(OAuthProvider provider, string token) { return Task.FromResult(true); }
        }

        public static MemorySettings Settings { get; private set; }
        public static RecordingDispatcher Dispatcher { get; private set; }

        public static void Start(string apiUrl = null)
        {
            Mvx.Reset();
            Environment.SetEnvironmentVariable("SOLTANIX_API_URL", apiUrl);
            Settings = new MemorySettings();
            Dispatcher = new RecordingDispatcher();
            Mvx.RegisterSingleton<ISettings>(Settings);
            Mvx.RegisterSingleton<IMvxViewDispatcher>(Dispatcher);
            Mvx.RegisterSingleton<IMvxTrace>(new NoTrace());
            Cirrious.MvvmCross.Plugins.Messenger.PluginLoader.Instance.EnsureLoaded();
            new App().Initialize();
        }
    }
}
