/*
 * Holds the notification hub and service bus settings, an Android intent flag and the default
 * premium in-app product identifier, all shared as static members.
 */
namespace Soltanix.Mobile.Core
{
    public static class Constants
    {
        public const string AzureNotificationHubPath = "soltanix";
        public const string AzureServiceBusUri = "sb://notifications-worker.servicebus.example/";
        public const string AzureSharedAccessKey = "YOUR_SHARED_ACCESS_KEY";
        public const string GoogleAPIConsoleAppId = "YOUR_GOOGLE_API_CONSOLE_APP_ID";
        public const string AndroidPushNotificationIntentFlag = "com.soltanix.mobile.droid.AfterNotificationReceived";

        public static string DefaultPremiumInAppProductIdentifier = "com.soltanix.mobile.touch.premium.nrsub";

        /// <summary>
        /// Because it is interpolated it cannot be a const, so it is built once from the bus URI
        /// and shared access key when the class is first used, with the listen-only access key
        /// name.
        /// </summary>
        public static string AzureConnectionString = $"Endpoint={AzureServiceBusUri};SharedAccessKeyName=DefaultListenSharedAccessSignature;SharedAccessKey={AzureSharedAccessKey}";
    }
}
