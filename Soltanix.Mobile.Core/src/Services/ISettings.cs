/*
 * Extends the core settings with API credentials, build and version text, device kind flags, login
 * and external provider data, and clip duration limits. It also holds flags recording which
 * welcome, push and rating steps are done.
 */
using Soltanix.Mobile.Core.Enumerations;
using Common.Core.Services;
using Common.Core.Services.OAuth;

namespace Soltanix.Mobile.Core.Services
{
    public interface ISettings : ICoreSettings
    {
        string ApiClientId { get; }
        string ApiClientSecret { get; }
        string BuildInfo { get; }
        string Email { get; set; }
        string ExternalId { get; set; }
        string ExternalProvider { get; set; }
        string ExternalToken { get; set; }
        string GetOAuthClientSecret(OAuthProvider authenticationProvider);
        bool IsPhone { get; }
        bool IsTablet { get; }
        /// <summary>
        /// Takes the premium flag as input, alongside the separate free and premium limits below.
        /// All three are integers.
        /// </summary>
        int MaxClipDuration(bool isPremium);
        int MaxClipDurationFree { get; }
        int MaxClipDurationPremium { get; }
        string Token { get; set; }
        string VersionInfo { get; }
        string VersionAndBuildInfo { get; }
        /// <summary>
        /// The same settable int also appears on the push notification service.
        /// </summary>
        int PushTrustActionCount { get; set; }
        bool PushNotificationsApproved { get; set; }
        bool WelcomeFacebookScreenDone { get; set; }
        bool WelcomeScreenDone { get; set; }
        SoltanixRatingState RatingState { get; set; }
    }
}
