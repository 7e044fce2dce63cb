/*
 * Starts the video player activity for each play-video message, on the main thread, passing the
 * message's URL and title as intent extras. If starting the activity throws, an error toast
 * message is published instead.
 */
using System;
using Common.Core.Messenger;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore;
using Android.Content;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Droid.Platform;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core;

namespace Soltanix.Mobile.Droid
{
    public class PlayVideoMessengerClient
    {
        private IMvxMessenger _messenger;
		/// <summary>
		/// Holding the token in a field keeps the messenger subscription alive.
		/// </summary>
		private MvxSubscriptionToken _token;
		private Context _context;

		public PlayVideoMessengerClient(Context applicationContext)
		{
			_context = applicationContext;
			
			_messenger = Mvx.Resolve<IMvxMessenger>();
			
			_token = _messenger.SubscribeOnMainThread<PlayVideoMessage>(message =>
				{
					try
					{
						var intent = new Intent(_context, typeof(VideoPlayerView));
						// NewTask is required because the activity is started from a context that
						// is not an activity.
						intent.AddFlags(ActivityFlags.NewTask);
						// The keys are the player activity's own, so they match the keys it
						// reads.
						intent.PutExtra(VideoPlayerView.VideoUriField, message.VideoUrl);
						intent.PutExtra(VideoPlayerView.VideoTitleField, message.VideoTitle);
						_context.StartActivity(intent);
					}
					catch (Exception)
					{
						_messenger.Publish(new ToastMessage(this, ToastMessageType.Error, CoreResources.ErrorNoPlayer));
					}
				});
		}
    }
}
