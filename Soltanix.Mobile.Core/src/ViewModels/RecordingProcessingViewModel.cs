/*
 * Receives the captured files as one ';'-separated string and offers a command that moves on to
 * the main screen.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Task = System.Threading.Tasks.Task;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class RecordingProcessingViewModel : ShBasePageViewModel
    {
        public IEnumerable<string> CapturedFiles;

        public RecordingProcessingViewModel(IAnalytics analytics) : base(analytics)
        {}

        public void Init(string capturedFiles)
        {
            // For example, "a.mp4;b.mp4" gives two entries, and an empty string gives one empty
            // entry.
            CapturedFiles = capturedFiles.Split(';');
        }

        public ICommand ProcessingDoneCommand
        {
            get
            {
                return new MvxCommand(() =>
                {
                    // A new command is built on each read, and each one navigates to
                    // MainViewModel.
                    ShowViewModel<MainViewModel>();
                });
            }
        }
    }
}
