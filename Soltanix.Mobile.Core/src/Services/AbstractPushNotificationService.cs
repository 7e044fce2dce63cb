/*
 * Base for platform push-notification services. On construction it resolves the MvvmCross
 * messenger and subscribes on the main thread to PushTrustActionMessage; each such message
 * increments the stored trust-action count and runs the platform's registration again. It also
 * opens composition or user detail screens through MvvmCross view-model navigation.
 */
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Soltanix.Mobile.Core.ViewModels;
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Services
{
    public abstract class AbstractPushNotificationService : MvxNavigatingObject, IPushNotificationService
	{
		protected AbstractPushNotificationService (ICoreSettings settings, bool previewMode = false)
		{
			_messenger = Mvx.Resolve<IMvxMessenger> ();
            // A hard cast, so a settings object that does not implement ISettings throws
            // InvalidCastException here.
            _settings = (ISettings)settings;

			_token = _messenger.SubscribeOnMainThread<PushTrustActionMessage> (action: m =>
				{
					_settings.PushTrustActionCount++;
					RegisterPushNotifications ();
				});
		}

		#region IPushNotificationService implementation

		public abstract Task RegisterPushNotifications ();

		public abstract Task UnRegisterPushNotifications ();

		public int PushTrustActionCount { get; set; }

		public int PushTrustActionCountRetry { get; set; }

		#endregion

		public virtual void OpenCompositionDetail (int compositionId)
		{
            // The detail view opens at its top, not scrolled to the comments.
            ShowViewModel<CompositionDetailViewModel>(new { id = compositionId, scrollToComments = false });
		}

		public virtual void OpenUserDetail (int userId)
		{
            ShowViewModel<UserProfileViewModel>(new { profileId = userId });
		}

        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions end once their token is
        /// garbage-collected.
        /// </summary>
        private readonly MvxSubscriptionToken _token;
        
        private readonly IMvxMessenger _messenger;

		private readonly ISettings _settings;
	}
}
