/*
 * Handles push messages: each received message resolves the shared push notification service and
 * opens either a composition or a user by integer id. Initialize checks the device and manifest,
 * and Register and UnRegister hand the context on to GcmClient.
 */
using Android.Content;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Services;

namespace Gcm
{
    /// <summary>
    /// The app's push service: registers the device with GCM and opens the composition or the
    /// user that a received push names.
    /// </summary>
    public class GcmService : GcmServiceBase
    {
        /// <summary>
        /// The base constructor and Register both use this id, so the device registers under the
        /// same sender that the service listens for.
        /// </summary>
        public const string SenderId = "YOUR_GCM_SENDER_ID";

        public GcmService() : base(SenderId)
        {
        }

        public static void Initialize(Context context)
        {
            GcmClient.CheckDevice(context);
            GcmClient.CheckManifest(context);
        }

        public static void Register(Context context)
        {
            GcmClient.Register(context, SenderId);
        }

        public static void UnRegister(Context context)
        {
            GcmClient.UnRegister(context);
        }

        protected override void OnRegistered(Context context, string registrationId)
        {
        }

        protected override void OnUnRegistered(Context context, string registrationId)
        {
        }

        protected override void OnMessage(Context context, Intent intent)
        {
            var pushNotificationService = Mvx.Resolve<IPushNotificationService>();
            int id;
            // compositionId is tried first, so a message that carries both ids opens the
            // composition; for example "42" opens composition 42. A message where neither extra
            // parses as an integer does nothing.
            if (int.TryParse(intent.GetStringExtra("compositionId"), out id))
                pushNotificationService.OpenCompositionDetail(id);
            else if (int.TryParse(intent.GetStringExtra("userId"), out id))
                pushNotificationService.OpenUserDetail(id);
        }

        protected override void OnError(Context context, string errorId)
        {
        }
    }
}
