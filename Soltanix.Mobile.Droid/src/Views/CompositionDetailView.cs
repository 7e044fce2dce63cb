/*
 * Activity for one composition that renders its description with tappable, colored hashtags,
 * scrolls to the bottom when the view model asks for comments, and downloads the composition video
 * to the device. Description text and hashtag ranges are bound separately, and a change to either
 * redraws the label. The download button asks for confirmation, disables itself and runs a
 * FileDownloader whose background-thread events are handled on the UI thread; short toasts report
 * start, success or failure, and the finished file is announced to the media scanner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using Cirrious.MvvmCross.Binding.BindingContext;
using Android.App;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Droid.Controls;
using Cirrious.MvvmCross.Binding.Attributes;
using Soltanix.Mobile.Droid.Utils;
using Common.Core.Services;
using Soltanix.Mobile.Core.Resources;
using Common.Droid.Utils;
using Common.Droid.Services;
using Cirrious.CrossCore;
using Android.Provider;
using Android.Media;
using Android.Net;
using Cirrious.MvvmCross.Droid.Platform;
using Java.IO;
using System.IO;
using Android.Support.V4.Content;
using Android.App.Backup;

namespace Soltanix.Mobile.Droid.Views
{
	[Activity]
	public class CompositionDetailView : SoltanixBaseView<CompositionDetailViewModel>
	{
		/// <summary>
		/// Kept between downloads so its handlers can be detached before a new one starts.
		/// </summary>
		FileDownloader _downloader;

		private Button _downloadButton;
		private TextView _descriptionTextView;
		/// <summary>
		/// True once the started toast has been shown for the current download; reset on completion
		/// or when starting fails.
		/// </summary>
		private bool downloadStarted;
		/// <summary>
		/// Gets or sets a value indicating whether the view should scroll to comments after loaded.
		/// </summary>
		/// <value><c>true</c> if the view should scroll to comments; otherwise, <c>false</c>.</value>
		public bool ScrollToComments
		{
			get { return _scrollToComments; }
			set
			{
				// Only a change to true scrolls; setting true again does nothing until it has been
				// false.
				if (_scrollToComments == value) return;
				_scrollToComments = value;
				if (_scrollToComments)
				{
					var scrollView = FindViewById<ScrollView>(Resource.Id.composition_detail_scroll_view);
					// Posted so the scroll runs after the pending layout pass, when the content
					// height is known.
					scrollView.Post(() => {
						scrollView.FullScroll(FocusSearchDirection.Down);
					});
				}
			}
		}
		private bool _scrollToComments;

		public string DescriptionText
		{
			get { return _descriptionText; }
			set
			{
				if (value == _descriptionText) return;
				_descriptionText = value;
				UpdateDescriptionLabel();
			}
		}
		private string _descriptionText;

		public IList<Tuple<int, int, string>> DescriptionHashtags
		{
			get { return _descriptionHashtags; }
			set
			{
				if (value == _descriptionHashtags) return;
				_descriptionHashtags = value;
				UpdateDescriptionLabel();
			}
		}
		private IList<Tuple<int, int, string>> _descriptionHashtags;

		private void UpdateDescriptionLabel()
		{
			// Blank text clears the label even when hashtags are set.
			if (String.IsNullOrWhiteSpace(DescriptionText))
				_descriptionTextView.Text = null;
			else if (DescriptionHashtags != null && 0 < DescriptionHashtags.Count)
			{
				var spannableString = new SpannableString(DescriptionText);

				foreach (var item in DescriptionHashtags)
				{
					// Item1 is the start index and Item2 the length: for "Nice #beat", (5, 5,
					// "#beat") spans characters 5 to 10.
					var index = item.Item1;
					var endIndex = index + item.Item2;

					var hashtag = item.Item3;
					// Exclusive-exclusive spans do not grow when text is inserted at their edges.
					spannableString.SetSpan(new SearchableSpan(ViewModel.GoToTagSearchCommand, hashtag), index, endIndex, SpanTypes.ExclusiveExclusive);
					spannableString.SetSpan(new ForegroundColorSpan(Resources.GetColor(Resource.Color.controls_blue)), index, endIndex, SpanTypes.ExclusiveExclusive);
				}

				_descriptionTextView.TextFormatted = spannableString;
				// Without LinkMovementMethod the TextView does not pass taps to clickable spans.
				_descriptionTextView.MovementMethod = new LinkMovementMethod();
			}
			else
			{
				_descriptionTextView.Text = DescriptionText;
			}
		}

		/// <summary>
		/// Bindings apply immediately and call UpdateDescriptionLabel, so this depends on the
		/// layout already being set by the base and on the description view found first.
		/// </summary>
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();

			_descriptionTextView = FindViewById<TextView>(Resource.Id.composition_detail_view_description_text_view);
			var set = this.CreateBindingSet<CompositionDetailView, CompositionDetailViewModel>();

			set.Bind(this).For(t => t.ScrollToComments).To(vm => vm.ScrollToComments);
			set.Bind(this).For(t => t.DescriptionText).To(vm => vm.Composition.Description);
			set.Bind(this).For(t => t.DescriptionHashtags).To(vm => vm.Composition.DescriptionHashtags);
			set.Apply();

			// The export starts only from the dialog's positive button; cancelling does nothing.
			_downloadButton = FindViewById<Button>(Resource.Id.composition_detail_view_download_button);
			_downloadButton.Click += (s, e) => {
				new AlertDialog.Builder(this)
					.SetTitle(CoreResources.DownloadClipAlertTitle)
					.SetMessage(CoreResources.DownloadClipAlertMessage)
					.SetCancelable(true)
					.SetPositiveButton(CoreResources.Ok, delegate { ExportVideo(); })
					.SetNegativeButton(CoreResources.Cancel, delegate { })
					.Show();
			};
		}

		private void ExportVideo()
		{
			try
			{
				// Disabled first so repeated taps cannot start parallel downloads; the catch below
				// or the completion handler enables it again.
				_downloadButton.Enabled = false;
				var videoUrl = ViewModel.Composition.VideoUrl;
				var compositionId = ViewModel.Composition.Item.Id.ToString();
				var compositionExtension = ViewModel.Composition.Item.FileExtension;

				// Clean Up

				if (_downloader != null)
				{
					_downloader.DownloadFileCompleted -= downloader_DownloadFileCompleted;
					_downloader.DownloadProgressChanged -= downloader_DownloadProgressChanged;
					_downloader = null;
				}

				// New Download

				var fileName = "Composition_" + compositionId + "_" + compositionExtension;
				_downloader = new FileDownloader(videoUrl, fileName);
				_downloader.DownloadFileCompleted += downloader_DownloadFileCompleted;
				_downloader.DownloadProgressChanged += downloader_DownloadProgressChanged;
				_downloader.StartDownload();
			}
			catch(Exception ex)
			{
				// Catches failures before the download starts, such as missing external storage
				// thrown from the FileDownloader constructor, and adds the exception message to
				// the toast.
				downloadStarted = false;
				_downloadButton.Enabled = true;
				var message = CoreResources.DownloadClipErrorMessage + "\n" + ex.Message;
				Toast.MakeText(this, message, ToastLength.Short).Show();
			}
		}

		private void downloader_DownloadProgressChanged(DownloadPercentageArgs args)
		{
			// Progress arrives off the UI thread; the toast shows once, on the first report above
			// zero.
			RunOnUiThread(() => {
				if(downloadStarted) return;
				if(args != null && 0 < args.Percentage)
				{
					Toast.MakeText(this, CoreResources.DownloadClipStartedMessage, ToastLength.Short).Show();
					downloadStarted = true;
				}
			});
		}

		private void downloader_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var downloader = sender as FileDownloader;
			// The file is scanned even when the download failed, and the button is enabled either
			// way.
			RunOnUiThread(() => {
				NotifyMediaScannerService(downloader.FilePath);
				_downloadButton.Enabled = true;
				var message = CoreResources.DownloadClipSuccessMessage;

				if(e.Error != null)
				{
					message = CoreResources.DownloadClipErrorMessage;
				}

				downloadStarted = false;
				Toast.MakeText(this, message, ToastLength.Short).Show();
			});
		}

		public void NotifyMediaScannerService(string path)
		{
			// KitKat and newer scan the single file; older versions get a media-mounted broadcast
			// for the whole external storage root.
			if(Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Kitkat)
			{
				var scanFileIntent = new Intent(Intent.ActionMediaScannerScanFile);
				var contentFile = new Java.IO.File(path);
				var contentUri = Android.Net.Uri.FromFile(contentFile);
				scanFileIntent.SetData(contentUri);
				this.SendBroadcast(scanFileIntent);
			}
			else
			{
				this.SendBroadcast(new Intent(Intent.ActionMediaMounted, Android.Net.Uri.Parse("file://" + Android.OS.Environment.ExternalStorageDirectory)));
			}
		}
	}
}
