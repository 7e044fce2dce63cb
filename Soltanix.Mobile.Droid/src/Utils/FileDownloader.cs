/*
 * Downloads a URL into the public Movies folder on external storage with WebClient, relaying its
 * progress as an integer percentage and its completion args with this object as sender. The target
 * folder is resolved in the constructor, so creating one throws when external storage is not
 * mounted. StartDownload creates the folder, sets FilePath and starts the asynchronous download,
 * and can be called again to start over on a new client.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using Android.OS;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Droid.Utils
{
	public class FileDownloader
	{
		public event AsyncCompletedEventHandler DownloadFileCompleted;
		public event DownloadPercentageEventHandler DownloadProgressChanged;

		private string _fileName;
		private string _directoryPath;
		private string _downloadUri;
		private WebClient _client;

		public string FilePath { get; private set; }

		public FileDownloader(string downloadUri, string fileName)
		{
			_downloadUri = downloadUri;
			_directoryPath = GetDirectoryPath();
			_fileName = fileName;
		}

		/// <summary>
		/// Only detaches handlers from an earlier client, so its events stop reaching this object;
		/// that download is not cancelled.
		/// </summary>
		public void StartDownload()
		{
			// Clean Up
			if (_client != null)
			{
				_client.DownloadFileCompleted -= client_DownloadFileCompleted;
				_client.DownloadProgressChanged -= client_DownloadProgressChanged;
				_client = null;
			}

			// Saving file on device
			Directory.CreateDirectory(_directoryPath);
			FilePath = Path.Combine (_directoryPath, _fileName);

			// Client set up
			_client = new WebClient ();
			_client.DownloadFileCompleted += client_DownloadFileCompleted;
			_client.DownloadProgressChanged += client_DownloadProgressChanged;
			_client.DownloadFileAsync(new Uri(_downloadUri), FilePath);
		}

		private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
		{
			// Example: 512 of 2048 bytes gives 25; the int cast truncates, so 99.9 is reported as
			// 99.
			var bytesReceived = double.Parse(e.BytesReceived.ToString());
			var totalBytes = double.Parse(e.TotalBytesToReceive.ToString());
			var percentage = bytesReceived / totalBytes * 100;
			var handler = DownloadProgressChanged;
			if(handler != null)
				handler(new DownloadPercentageArgs((int)percentage));
		}

		private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
		{
			var handler = DownloadFileCompleted;
			if (handler != null)
				handler(this, e);
		}
		
		private bool ExternalStorageAvailable()
		{
			var state = global::Android.OS.Environment.ExternalStorageState;
			if (global::Android.OS.Environment.MediaMounted.Equals(state))
			{
				return true;
			}
			return false;
		}

		private string GetDirectoryPath()
		{
			if (ExternalStorageAvailable())
			{
				var directory = global::Android.OS.Environment.GetExternalStoragePublicDirectory(global::Android.OS.Environment.DirectoryMovies);
				return directory.AbsolutePath;
			}
			else
			{
				// CompositionDetailView puts this message into its error toast.
				throw new Exception(CoreResources.SdCardNotFoundMessage);
			}

		}
	}

	public delegate void DownloadPercentageEventHandler(DownloadPercentageArgs args);

	public class DownloadPercentageArgs
	{
		public int Percentage {get; private set;}

		public DownloadPercentageArgs(int percentage)
		{
			Percentage = percentage;
		}
	}
}
