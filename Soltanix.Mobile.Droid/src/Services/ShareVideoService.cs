/*
 * Downloads a video from a URL to a file named after the current local time. On the UI thread, it
 * then offers the file through a send chooser with the given subject and text. A download that
 * fails to start or fails later publishes an error toast through the messenger.
 */
using System;
using System.ComponentModel;
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Common.Core.Messenger;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Droid.Utils;

namespace Soltanix.Mobile.Droid.Services
{
    /// <summary>
    /// Downloads the video into the Movies folder, then offers the file to the apps that take a
    /// sent video; a failure is shown as a toast.
    /// </summary>
    public class ShareVideoService : IShareVideoService
    {
        public void DownloadAndShareVideo(string title, string message, string url)
        {
            try
            {
                var downloader = new FileDownloader(url, string.Format("Share_{0:yyyyMMddHHmmss}.mp4", DateTime.Now));
                // Send runs through RunOnUiThread on whichever activity is on top when the
                // download completes, not the one on top when it started.
                downloader.DownloadFileCompleted += (s, e) => Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.RunOnUiThread(() => Send(downloader, e, title, message));
                downloader.StartDownload();
            }
            catch (Exception ex)
            {
                // This catch only covers errors thrown while the download is being set up and
                // started; a download that fails later reaches Send with e.Error set.
                Toast(CoreResources.DownloadClipErrorMessage + "\n" + ex.Message);
            }
        }

        private void Send(FileDownloader downloader, AsyncCompletedEventArgs e, string title, string message)
        {
            if (e.Error != null)
            {
                Toast(CoreResources.DownloadClipErrorMessage);
                return;
            }

            var intent = new Intent(Intent.ActionSend).SetType("video/mp4");
            // The file is shared as a file URI built from the downloader's local path.
            intent.PutExtra(Intent.ExtraStream, Android.Net.Uri.FromFile(new Java.IO.File(downloader.FilePath)));
            intent.PutExtra(Intent.ExtraSubject, title);
            intent.PutExtra(Intent.ExtraText, message);
            Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity.StartActivity(Intent.CreateChooser(intent, title));
        }

        private void Toast(string text)
        {
            Mvx.Resolve<IMvxMessenger>().Publish(new ToastMessage(this, ToastMessageType.Error, text));
        }
    }
}
