/*
 * Backs a video recording screen by tracking recorded time against a clip limit taken from
 * settings, which depends on whether premium is enabled. It exposes bindable flags that say
 * whether recording may start, and commands to finish, cancel or open the premium screen. The
 * paths in CapturedFiles are either passed on to the phone composer as one joined string or
 * deleted on cancel. GetRemainingRunTime reads CurrentTotalProgress and CurrentVideoStartTime, so
 * callers must keep both current before asking for the next interval.
 */
namespace Soltanix.Mobile.Core.ViewModels
{
    using System;
    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Converters;
    using Cirrious.CrossCore.IoC;
    using Cirrious.CrossCore.Platform;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using Cirrious.MvvmCross.Localization;
    using Cirrious.MvvmCross.Plugins.File;
    using Cirrious.MvvmCross.Plugins.Share;
    using Cirrious.MvvmCross.ViewModels;
    using Common.Core.Services;
    using Newtonsoft.Json;
    using Soltanix.Mobile.Core.Services;
    using ViewModels.Settings;

    public class RecordingViewModel : ShBasePageViewModel
    {
        private readonly IMvxFileStore _fileStore;
        private readonly ISettings _settings;
        private readonly IAccountService _accountService;
        /// <summary>
        /// Read only by RecordingDone and CancelRecording here; null entries are skipped when
        /// deleting.
        /// </summary>
        public IList<string> CapturedFiles;

        public RecordingViewModel(ISettings settings, IAnalytics analytics, IMvxFileStore fileStore) : base(analytics)
        {
            _settings = settings;
            _fileStore = fileStore;
            _accountService = Mvx.Resolve<IAccountService>();

            CapturedFiles = new List<string>();
        }

        public async void Init()
        {
            try
            {
                Analytics.TrackPageView(this);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private int _currentTotalProgress;

        public DateTime LastStartTime { get; set; }
        public DateTime CurrentVideoStartTime { get; set; }

        public int CapturedVideoWidth { get; set; }
        public int CapturedVideoHeight { get; set; }

        public delegate void NavigateBackEventHandler(object sender);

        public int CurrentTotalProgress
        {
            get { return _currentTotalProgress; }
            set
            {
                if (_currentTotalProgress==value)
                    return;

                _currentTotalProgress = value;
                // RecordedAllowedTime and RecordingAllowed are computed from this value, so their
                // change notices are raised here too, or bound views would keep stale values.
                RaisePropertyChanged(() => CurrentTotalProgress);
                RaisePropertyChanged(() => RecordedAllowedTime);
                RaisePropertyChanged(() => RecordingAllowed);
            }
        }

        private bool _isRecording;

        public bool IsRecording
        {
            get { return _isRecording; }
            set
            {
                if (_isRecording==value)
                    return;

                _isRecording = value;
                RaisePropertyChanged(() => IsRecording);
                // RecordingAllowed and RecordingButtonText are both computed from IsRecording, so
                // they are refreshed with it.
                RaisePropertyChanged(() => RecordingAllowed);
                RaisePropertyChanged(() => RecordingButtonText);
            }
        }

        public bool RecordingAllowed
        {
            // True only while idle and while progress is still below the clip limit.
            get { return !IsRecording && !RecordedAllowedTime; }
        }

        public bool RecordedAllowedTime
        {
            // With a 15-second limit, this turns true once progress reaches 15000.
            get { return CurrentTotalProgress >= MaxClipDurationAsMilliseconds; }
        }

        public int MaxClipDurationAsMilliseconds
        {
            get
            {
                // The setting is multiplied by 1000, so it is taken as whole seconds.
                var result = _settings.MaxClipDuration(AccountService.PremiumEnabled) * 1000;
                return result;
            }
        }

        public string RecordingButtonText
        {
            get
            {
                // The prompt is blanked while recording.
                if (IsRecording)
                    return string.Empty;
                return Resources.CoreResources.TouchHereToStartRecording;
            }
        }

        private void GoPremium()
        {
            ShowViewModel<PremiumViewModel>();
        }

        private void CancelRecording()
        {
            // Each deletion is tried on its own, and an IOException is only traced as a warning.
            // One failing file does not stop the others or the return to the main screen.
            foreach (var file in CapturedFiles)
            {
                try
                {
                    if (file != null)
                    {
                        _fileStore.DeleteFile(file);
                    }
                }
                catch (System.IO.IOException ioException)
                {
                    var trace = Mvx.Resolve<IMvxTrace>();
                    trace.Trace(MvxTraceLevel.Warning, GetType().Name, "Recorded file could not be deleted! " + ioException);
                }
            }
            ShowViewModel<MainViewModel>();
        }

        private void RecordingDone()
        {
            // With nothing captured, there is nothing to compose, so it returns to the main
            // screen.
            if (CapturedFiles.Any())
            {
                // Paths are joined with ';', so the receiving screen must split on the same
                // character; the names are those PhoneComposerViewModel.Init takes.
                ShowViewModel<PhoneComposerViewModel>(new { videoFiles = string.Join(";", CapturedFiles), videoWidth=CapturedVideoWidth, videoHeight=CapturedVideoHeight });
            }
            else
            {
                ShowViewModel<MainViewModel>();
            }
        }

        public ICommand RecordingDoneCommand
        {
            // Each read builds a new command object.
            get { return new MvxCommand(RecordingDone); }
        }

        public ICommand CancelRecordingCommand
        {
            get { return new MvxCommand(CancelRecording); }
        }
        
        public ICommand GoPremiumCommand
        {
            get { return new MvxCommand(GoPremium); }
        }

        /// <summary>
        /// Returns the milliseconds until the next tick. For example, with a 15000 limit, 14500
        /// progress and the current video started 300 ms ago: restOfFirstSecond is 700, progress
        /// becomes 15200, and lessThanSecondLeft is true. timeLeft is then -200, so the result is
        /// -200 + 700 + 400 = 900.
        /// </summary>
        public double GetRemainingRunTime(DateTime now)
        {
            double progress = CurrentTotalProgress;
            var sinceVideoStart = now - CurrentVideoStartTime;
            var restOfFirstSecond = 1000 - sinceVideoStart.TotalMilliseconds;

            var isInFirstSecond = sinceVideoStart.TotalMilliseconds<1000;
            if (isInFirstSecond)
            {
                // The unfinished first second is counted as already recorded, so the limit check
                // below sees the progress as it will be when that second ends.
                progress += restOfFirstSecond;
            }

            var lessThanSecondLeft = (MaxClipDurationAsMilliseconds - progress) < 1000;

            // normal
            if (!isInFirstSecond && !lessThanSecondLeft)
            {
                // Past the first second with at least a second still left, a 1 ms interval is
                // returned.
                return 1;
            }

            // first and last run
            if (lessThanSecondLeft)
            {
                // This can be negative when the counted first second overshoots the limit.
                var timeLeft = MaxClipDurationAsMilliseconds - progress;
                return  isInFirstSecond ? timeLeft + restOfFirstSecond + 400 : timeLeft; // we add 400ms because shake button need convert video, and user want that record end
            }

            // first run
            return restOfFirstSecond + 400; // we add 400ms because shake button need convert video, and user want that record end
        }
    }
}
