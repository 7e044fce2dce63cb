/*
 * Declares registering and unregistering push notifications, settable trust action counters with a
 * retry value, and opening composition or user details by integer id.
 */
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Services
{
    public interface IPushNotificationService
    {
        int PushTrustActionCount { get; set; }
        int PushTrustActionCountRetry { get; set; }
        Task RegisterPushNotifications();
        Task UnRegisterPushNotifications();
        void OpenCompositionDetail ( int compositionId );
        void OpenUserDetail ( int userId );
    }
}
