/*
 * Shows every ToastMessage from the messenger as a long Android toast on the main thread.
 */
using Android.Content;
using Android.Widget;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Common.Core.Messenger;

namespace Soltanix.Mobile.Droid
{
	public class ToastMessengerClient 
	{
		private Context _context;
		private IMvxMessenger _messenger;
		/// <summary>
		/// The token must stay referenced, or the messenger may drop the subscription.
		/// </summary>
		private MvxSubscriptionToken _token;

		public ToastMessengerClient(Context applicationContext)
		{
			_context = applicationContext;
			_messenger = Mvx.Resolve<IMvxMessenger>();
			_token = _messenger.SubscribeOnMainThread<ToastMessage>(message => Toast.MakeText(_context, message.Message, ToastLength.Long).Show());
		}
	}
}
