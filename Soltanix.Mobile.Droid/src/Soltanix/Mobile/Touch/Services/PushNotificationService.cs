/*
 * Registers and unregisters the app with GCM for push notifications, passing the activity that
 * MvvmCross reports as on top to every GCM call. Each override checks GcmClient.IsRegistered
 * first, so registration runs only when the app is not registered and unregistration only when it
 * is. Settings and the preview flag are handed to the base service.
 */
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Resources;
using Gcm;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Droid.Services;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore;
using Chance.MvvmCross.Plugins.UserInteraction;
using Android.App;
using Common.Core.Services;

namespace Soltanix.Mobile.Touch.Services
{
    public class PushNotificationService : AbstractPushNotificationService
    {
        private readonly ISettings _settings;
        private bool _previewMode;

        public PushNotificationService(ISettings settings, bool previewMode = false)
            : base(settings, previewMode)
        {
            _settings = settings;
            _previewMode = previewMode;
        }

        public override async Task RegisterPushNotifications()
        {
            

                var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

                if (!GcmClient.IsRegistered(activity))
                {
                    // Initialize runs just before Register on the same activity, each time a call
                    // finds the app unregistered.
                    GcmService.Initialize(activity);
                    GcmService.Register(activity);
                }

            
        }

        public override async Task UnRegisterPushNotifications()
        {

            var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            if (GcmClient.IsRegistered(activity))
            {
                GcmService.UnRegister(activity);
            }


        }
    }
}
