using System;
using System.Collections.Generic;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Services;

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
