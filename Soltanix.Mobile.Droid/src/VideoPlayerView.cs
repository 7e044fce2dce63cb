/*
 * Full-screen landscape player for a video whose address and title arrive as intent extras.
 * OnCreate builds the VideoView with its media controls, then sets VideoUri and VideoTitle, whose
 * setters push the values straight into the view and the activity title. Playback starts only when
 * the address is not blank. A progress bar shows from Start until the video is prepared, and the
 * activity closes itself shortly after playback completes; NoHistory keeps it out of the back
 * stack.
 */
using Android.App;
using Android.OS;
using Android.Content.PM;
using Android.Widget;
using System.Threading.Tasks;
using Android.Views;
using System.Threading;
using Android.Gms.Common;
using Android.Net;

namespace Soltanix.Mobile.Droid
{
    [Activity(NoHistory=true, Label = "soltanix", ScreenOrientation = ScreenOrientation.Landscape)]
    public class VideoPlayerView : Activity
    {
        VideoView _videoView;
        ProgressBar _progress;
        MediaController _mediaController;

        /// <summary>
        /// These are the keys a caller must use for the intent extras read in OnCreate.
        /// </summary>
        public const string VideoUriField = "Uri";
        public const string VideoTitleField = "Title";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Sets the screen layout:
            SetContentView(Resource.Layout.VideoPlayerView);

            ActionBar.Hide();

            _progress = FindViewById<ProgressBar>(Resource.Id.Progress);

            _videoView = FindViewById<VideoView>(Resource.Id.VideoView);
            // Finish runs from a background task after a 400 ms pause, and any exception it raises
            // is swallowed.
            _videoView.Completion += (sender, e) =>
                {
                    var finishTask = new Task(() =>
                        {
                            Thread.Sleep(400);
                            try
                            {
                                this.Finish();
                            }
                            catch { }
                        });
                    finishTask.Start();
                };

            _videoView.Prepared += (sender, e) => { _progress.Visibility = ViewStates.Gone; };

            // Creates the MediaController that will operate the buttons:
            _mediaController = new Android.Widget.MediaController(this);
            _videoView.SetMediaController(_mediaController);

            _mediaController.SetAnchorView(_videoView);

            // This must follow the FindViewById above, since the VideoUri setter uses _videoView.
            // Missing extras become empty strings.
            VideoUri = Intent.GetStringExtra(VideoUriField) ?? string.Empty;
            VideoTitle = Intent.GetStringExtra(VideoTitleField) ?? string.Empty;

            if (!string.IsNullOrWhiteSpace(VideoUri))
                Start();
        }

        string _videoUri;
        public string VideoUri
        {
            get
            {
                return _videoUri;
            }
            set
            {
                _videoUri = value;
                // Uri here resolves to Android.Net.Uri through the file's usings.
                var uri = Uri.Parse(_videoUri);
                _videoView.SetVideoURI(uri);
            }
        }

        string _videoTitle;
        public string VideoTitle
        {
            get
            {
                return _videoTitle;
            }
            set
            {
                _videoTitle = value;
                Title = _videoTitle;
            }
        }

        public void Start()
        {
            // Show progress bar
            _progress.Visibility = ViewStates.Visible;

            // Start playback:		
            _videoView.Start();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Adjust is notified of resume and pause only when Google Play services reports
            // ConnectionResult.Success.
            if (this.GooglePlayServicesAvailable())
                Com.Adjust.Sdk.Adjust.OnResume(this);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (this.GooglePlayServicesAvailable())
                Com.Adjust.Sdk.Adjust.OnPause();
        }

        private bool GooglePlayServicesAvailable()
        {
            return GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success;
        }
    }
}
