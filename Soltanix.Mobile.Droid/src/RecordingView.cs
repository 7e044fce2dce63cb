using System;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Hardware;
using Android.Media;
using Android.OS;
using Android.Views;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Plugins.Messenger;
using Common.Core.Messenger;
using Java.IO;
using Java.Lang;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	/// <summary>
	/// NoHistory keeps the recording screen off the back stack; landscape is fixed for capture.
	/// </summary>
	[Activity(Label = "RecordingView", ScreenOrientation = ScreenOrientation.Landscape, NoHistory = true)]
	public class RecordingView : SoltanixBaseView<RecordingViewModel>, View.IOnTouchListener
	{
		#region Fields
		private readonly IMvxMessenger _messenger;

		private MediaRecorder _mediaRecorder;
		private Camera _camera;
		private SurfaceView _videoView;
		private Button _recordButton;
		private ProgressBar _progressBar;

		private System.Timers.Timer _progressTimer;
		private System.Timers.Timer _recordingDelayTimer;

		private static Java.IO.File _mediaStorageDir;
		private static string _mediaFilePath;
		/// <summary>
		/// Volatile because these flags are read and written from timer threads as well as the UI
		/// thread.
		/// </summary>
		private volatile bool _isStarting;
		private volatile bool _isStopping;

		private bool _isRecording; 
		#endregion

		#region Constructors
		public RecordingView ()
		{
			_messenger = Mvx.Resolve<IMvxMessenger> ();
		}
		#endregion

		#region Setup
		protected void SetupViews()
		{
			_recordButton = FindViewById<Button> (Resource.Id.VideoRecordingButton);
			// Set up the video preview with the camera input
			_videoView = FindViewById<SurfaceView> (Resource.Id.VideoRecordingView);

			_progressBar = FindViewById<ProgressBar> (Resource.Id.VideoRecordingProgress);

			_recordButton.SetOnTouchListener (this);
		}

		private void SetupBindings()
		{
			var bindingSet = this.CreateBindingSet<RecordingView, RecordingViewModel>();
			bindingSet.Bind(this).For(t => t.IsRecording).To(vm => vm.IsRecording);
			bindingSet.Apply ();
		}
		#endregion

		#region Properties
		public bool IsRecording 
		{
			get { return _isRecording; }
			set 
			{ 
				if (_isRecording == value)
					return;

				_isRecording = value;

				if (_isRecording)
					StartProgress();
				else
					StopProgress (); 
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Hold to record: press starts, release schedules the stop. Returning true consumes every
		/// event so the button does not also click.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e)
		{
			if (v == _recordButton) {
				switch (e.Action)
				{
				case MotionEventActions.Down:
					StartRecording();
					break;
				case MotionEventActions.Up:
					StopRecordingWithDelay ();
					break;
				}
			}

			return true;
		}

		private void StartRecording()
		{
			// Ignores a new press while a start is running or a stop is pending.
			if (!_isStarting && !_isStopping)
			{
				_isStarting = true;

				// The recorder is prepared only while the clip length still allows recording.
				if(!IsRecording && ViewModel.RecordingAllowed && PrepareVideoRecorder())
				{
					// Camera is available and unlocked, MediaRecorder is prepared,
					// now you can start recording

					try 
					{
						_mediaRecorder.Start();

						// inform the user that recording has started
						ViewModel.IsRecording = true;
					}
					catch
					{
						ReleaseMediaRecorder();
					}
				}

				_isStarting = false;
			}
		}

		/// <summary>
		/// Stop is never immediate: it waits for GetRemainingRunTime, and if a start is still
		/// running, an extra second first. Re-entry is blocked by _isStopping until StopRecording
		/// has run.
		/// </summary>
		private void StopRecordingWithDelay()
		{
			if (_isStopping)
				return;

			_isStopping = true;

			if (_isStarting) 
			{
				_recordingDelayTimer = new System.Timers.Timer ();
				_recordingDelayTimer.Interval = 1000;
				_recordingDelayTimer.Elapsed += (sender, ev) => 
				{
					_recordingDelayTimer = new System.Timers.Timer ();
					_recordingDelayTimer.Interval = ViewModel.GetRemainingRunTime (DateTime.Now);
					_recordingDelayTimer.Elapsed += (s, e) => 
					{
						StopRecording ();
						_isStopping = false;
					};
					_recordingDelayTimer.AutoReset = false;
					_recordingDelayTimer.Start ();
				};
				_recordingDelayTimer.AutoReset = false;
				_recordingDelayTimer.Start ();
			}
			else 
			{
				_recordingDelayTimer = new System.Timers.Timer ();
				_recordingDelayTimer.Interval = ViewModel.GetRemainingRunTime (DateTime.Now);
				_recordingDelayTimer.Elapsed += (sender, ev) => 
				{
					StopRecording ();
					_isStopping = false;
				};
				_recordingDelayTimer.AutoReset = false;
				_recordingDelayTimer.Start ();
			}
		}

		private void StopRecording()
		{
			if (IsRecording)
			{
				// stop recording


				if (_mediaRecorder != null) 
				{
					try
					{
						_mediaRecorder.Stop();
					}
					catch
					{
						try 
						{
							// file was not good, lets delete it
							var file = new Java.IO.File(_mediaFilePath);
							file.Delete ();

							_mediaFilePath = null;
						} 
						catch (Java.Lang.Exception){}
					}


				}

				// inform the user that recording has stopped
				ViewModel.IsRecording = false;

				// Releasing the recorder also relocks the camera so the preview can keep using it.
				ReleaseMediaRecorder ();

				// The path is null when Stop failed and the file was deleted, so failed clips are
				// not listed.
				if(_mediaFilePath != null && !string.IsNullOrWhiteSpace(_mediaFilePath))
					ViewModel.CapturedFiles.Add(_mediaFilePath);

			}
		}

		private void PreparePreview()
		{
			// Reuses an already open camera; opening it twice would fail.
			_camera = _camera == null ? GetCameraInstance () : _camera;

			SurfaceHolderCallback callback = new SurfaceHolderCallback(_camera);

			// API levels below 11 need the push-buffer surface type for the camera preview.
			if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Honeycomb) 
			{
				// deprecated setting, but required on Android versions prior to 3.0
				_videoView.Holder.SetType (SurfaceType.PushBuffers);
			}

			// Install a SurfaceHolder.Callback so we get notified when the
			// underlying surface is created and destroyed.
			_videoView.Holder.AddCallback (callback);
		}

		/// <summary>
		/// Returns false when no camera opens, or when Prepare fails, after releasing the recorder
		/// and relocking the camera.
		/// </summary>
		private bool PrepareVideoRecorder ()
		{
			_camera = _camera == null ? GetCameraInstance () : _camera;
			if (_camera == null)
				return false;

			// Unlock the camera so it can be accessed for recording
			_camera.Unlock ();

			// Step 1: Create a MediaRecorder
			_mediaRecorder = new MediaRecorder();

			// Step 2: Set the camera to be used for video capture
			_mediaRecorder.SetCamera(_camera);

			// Step 3: Set the source to be used for video capture
			_mediaRecorder.SetAudioSource(AudioSource.Camcorder);
			_mediaRecorder.SetVideoSource(VideoSource.Camera);

			// Step 4: Set the camcorder profile
			CamcorderProfile profile = Android.OS.Build.VERSION.SdkInt >= BuildVersionCodes.Gingerbread
				? CamcorderProfile.Get(0, CamcorderQuality.High)
				: CamcorderProfile.Get(CamcorderQuality.High);
			_mediaRecorder.SetProfile(profile);

			// Step 5: Set the output file
			_mediaRecorder.SetOutputFile(GetOutputMediaFilePath());

			// Step 6: Prepare configured MediaRecorder
			try 
			{
				_mediaRecorder.Prepare ();
			} 
			catch (Java.Lang.IllegalStateException e) 
			{
				ReleaseMediaRecorder ();
				return false;
			} 
			catch (Java.IO.IOException e) 
			{
				ReleaseMediaRecorder ();
				return false;
			} 
			return true;
		}

		/// <summary>
		/// Below API 9 only the default camera can be opened; if that fails it falls through to the
		/// indexed search. Returns null when no matching camera opens.
		/// </summary>
		private Camera GetCameraInstance (CameraFacing cameraFacing = CameraFacing.Back)
		{
			if (Android.OS.Build.VERSION.SdkInt < BuildVersionCodes.Gingerbread) 
			{
				try 
				{
					return Camera.Open ();
				} 
				catch (System.Exception ex)
				{
					// Camera is not available (in use or does not exist)
					_messenger.Publish(new ToastMessage(this, ToastMessageType.Error, CoreResources.CameraNotAvailable));
				}
			}

			int cameraCount = Camera.NumberOfCameras;

			for (int camIdx = 0; camIdx < cameraCount; camIdx++) {

				Camera.CameraInfo cameraInfo = new Camera.CameraInfo ();
				Camera.GetCameraInfo (camIdx, cameraInfo);
				if (cameraInfo.Facing == cameraFacing) {
					try {
						return Camera.Open (camIdx);
					} 
					catch (System.Exception ex) 
					{
						// Camera is not available (in use or does not exist)
						_messenger.Publish(new ToastMessage(this, ToastMessageType.Error, CoreResources.CameraNotAvailable));
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Every 125 ms adds the time elapsed since the last tick to CurrentTotalProgress. For
		/// example, ticks at 125 ms and 250 ms add up to 250.
		/// </summary>
		private void StartProgress()
		{
			// Set our start time based on the timer to now
			var now = DateTime.Now;
			ViewModel.LastStartTime = now;

			// Set the video progress start time to now
			ViewModel.CurrentVideoStartTime = now;

			// Create the timer
			_progressTimer = new System.Timers.Timer();
			_progressTimer.Elapsed += (sender, e) => {
				ViewModel.CurrentTotalProgress +=  (int)(DateTime.Now - ViewModel.LastStartTime).TotalMilliseconds;
				ViewModel.LastStartTime = DateTime.Now;

				// When the allowed time is used up, the ticker stops and the bar is pinned to the
				// maximum while the stop is scheduled.
				if (ViewModel.RecordedAllowedTime) {
					_progressTimer.Stop();
					StopRecordingWithDelay();
					_progressBar.Progress = ViewModel.MaxClipDurationAsMilliseconds;
				} else {
					// We are clear to continue recording, so update our progress bar
					_progressBar.Progress = ViewModel.CurrentTotalProgress;
				}
			};
			_progressTimer.Interval = 125;
			_progressTimer.Enabled = true;
		}

		private void StopProgress()
		{
			_progressTimer.Stop();
		}

		/// <summary>
		/// With clear set, every file in the Movies/soltanix folder is deleted, including clips
		/// from earlier sessions.
		/// </summary>
		private static void GenerateOutputFileDir(bool clear = false)
		{
			_mediaStorageDir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory (Android.OS.Environment.DirectoryMovies), "soltanix");

			if(clear && _mediaStorageDir != null && _mediaStorageDir.Exists())
			{
				// Delete existing files if clear
				foreach(Java.IO.File file in _mediaStorageDir.ListFiles())
				{
					file.Delete ();
				}
			}

			if (! _mediaStorageDir.Exists ())
			{
				// Create the storage directory if it does not exist
				_mediaStorageDir.Mkdirs();
			}
		}

		private static string GetOutputMediaFilePath()
		{
			if (_mediaStorageDir == null) {
				GenerateOutputFileDir ();
			}

			// A new GUID per clip gives each recording its own file name, e.g. VID_<guid>.mp4.
			_mediaFilePath = System.IO.Path.Combine(_mediaStorageDir.Path, string.Format("VID_{0}.mp4", Guid.NewGuid()));
			return _mediaFilePath;
		}

		private void ReleaseCamera()
		{
			if (_camera == null)
				return;

			// stop and release camera
			_camera.StopPreview ();
			_camera.Release ();

			_camera.Dispose ();
			_camera = null;
		}

		/// <summary>
		/// Resets before releasing, then relocks the camera it unlocked for recording.
		/// </summary>
		private void ReleaseMediaRecorder()
		{
			if (_mediaRecorder == null)
				return;

			_mediaRecorder.Reset ();   // clear recorder configuration
			_mediaRecorder.Release (); // release the recorder object
			_mediaRecorder.Dispose ();
			_mediaRecorder = null;

			if (_camera != null)
				_camera.Lock ();           // lock camera for later use
		}
		#endregion

		#region Events
		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
		}

		/// <summary>
		/// Views, bindings and the preview are set up on each resume because OnPause releases the
		/// camera; earlier sessions' clips in the folder are cleared before the first capture, the
		/// clips captured here are kept.
		/// </summary>
		protected override void OnResume ()
		{
			base.OnResume ();
			GenerateOutputFileDir (ViewModel.CapturedFiles.Count == 0);
			SetupViews ();
			SetupBindings ();
			PreparePreview ();
		}

		/// <summary>
		/// Back does not call the base; the cancel command decides what happens.
		/// </summary>
		public override void OnBackPressed ()
		{
			ViewModel.CancelRecordingCommand.Execute (null);
		}

		/// <summary>
		/// The recorder is released before the camera, because it holds the unlocked camera.
		/// </summary>
		protected override void OnPause ()
		{
			base.OnPause ();

			// if we are using MediaRecorder, release it first
			ReleaseMediaRecorder ();
			// release the camera immediately on pause event
			ReleaseCamera();
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();
		}
		#endregion
	}
}
