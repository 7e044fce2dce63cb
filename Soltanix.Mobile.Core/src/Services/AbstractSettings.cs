/*
 * Provides app-wide settings on top of a shared base settings class: fixed OAuth client ids,
 * secrets and redirect URLs per provider, clip-length limits that depend on device kind, and typed
 * properties persisted as strings through the base GetSetting and SaveSetting. Each stored
 * property pairs one key field with a getter that parses the saved text and a setter that writes
 * the value as text. Subclasses override IsPhone, IsTablet, the version info and the API client
 * credentials; the defaults here are false, "unknown" and empty.
 */
using System;
using Soltanix.Mobile.Core.ViewModels;
using Common.Core.Services;

namespace Soltanix.Mobile.Core.Services
{
    public abstract class AbstractSettings : Common.Core.Services.AbstractSettings, ISettings
    {
        public static readonly string FacebookAppId = "YOUR_FACEBOOK_APP_ID";

        /// <summary>
        /// These are the names values are saved under; if one is changed, values already saved
        /// under the old name are no longer read back.
        /// </summary>
        protected static String TokenKey = "Token";
        protected static String EmailKey = "Email";
        protected static String ExternalIdKey = "ExternalId";
        protected static String ExternalTokenKey = "ExternalToken";
        protected static String ExternalProviderKey = "ExternalProvider";

        protected static String WelcomeScreenDoneKey = "WelcomeScreenDone";
        protected static String WelcomeFacebookScreenDoneKey = "WelcomeFacebookScreenDone";
        protected static String DeletionRequestedKey = "DeletionRequested";

        protected static string PushTrustActionCountKey = "PushTrustActionCount";
        protected static string PushNotificationsApprovedKey = "PushNotificationsApproved";

        protected static string RatingStateKey = "RatingState";

        protected AbstractSettings()
            : base("Soltanix")
        {
        }

        public override string AnalyticsCode
        {
            get { return "YOUR_ANALYTICS_TRACKING_ID"; }
        }

        /// <summary>
        /// A provider without a case here falls through to the base class lookup, so a new provider
        /// gets an id only if a case is added or the base class handles it.
        /// </summary>
        public string GetOAuthClientId(Common.Core.Services.OAuth.OAuthProvider authenticationProvider)
        {
            switch (authenticationProvider)
            {
                case Common.Core.Services.OAuth.OAuthProvider.Facebook:
                    return FacebookAppId;

                case Common.Core.Services.OAuth.OAuthProvider.Microsoft:
                    return "YOUR_MICROSOFT_CLIENT_ID";

                case Common.Core.Services.OAuth.OAuthProvider.Google:
                    return "YOUR_GOOGLE_CLIENT_ID";

                case Common.Core.Services.OAuth.OAuthProvider.LinkedIn:
                    return "YOUR_LINKEDIN_CLIENT_ID";

                case Common.Core.Services.OAuth.OAuthProvider.Twitter:
                    return "YOUR_TWITTER_CLIENT_ID";

                case Common.Core.Services.OAuth.OAuthProvider.Dropbox:
                    return "YOUR_DROPBOX_CLIENT_ID";

                case Common.Core.Services.OAuth.OAuthProvider.Instagram:
                    return "YOUR_INSTAGRAM_CLIENT_ID";

                default:
                    return base.GetOAuthClientId(authenticationProvider);
            };
        }

        /// <summary>
        /// Only Google and LinkedIn have a secret here; every other provider gets string.Empty,
        /// with no fallback to the base class.
        /// </summary>
        public string GetOAuthClientSecret(Common.Core.Services.OAuth.OAuthProvider authenticationProvider)
        {
            switch (authenticationProvider)
            {
                case Common.Core.Services.OAuth.OAuthProvider.Google:
                    return "YOUR_GOOGLE_CLIENT_SECRET";

                case Common.Core.Services.OAuth.OAuthProvider.LinkedIn:
                    return "YOUR_LINKEDIN_CLIENT_SECRET";

                default:
                    return string.Empty;
            };
        }

        /// <summary>
        /// Twitter, Microsoft, Google, Dropbox and Instagram share one redirect URL, Facebook uses
        /// its own login success page, and any other provider defers to the base class.
        /// </summary>
        public string GetOAuthRedirectUrl(Common.Core.Services.OAuth.OAuthProvider authenticationProvider)
        {
            switch (authenticationProvider)
            {
                case Common.Core.Services.OAuth.OAuthProvider.Twitter:
                case Common.Core.Services.OAuth.OAuthProvider.Microsoft:
                case Common.Core.Services.OAuth.OAuthProvider.Google:
                case Common.Core.Services.OAuth.OAuthProvider.Dropbox:
                case Common.Core.Services.OAuth.OAuthProvider.Instagram:
                    return "http://www.clipapp.example/";

                case Common.Core.Services.OAuth.OAuthProvider.Facebook:
                    return "http://www.facebook.com/connect/login_success.html";

                default:
                    return base.GetOAuthRedirectUrl(authenticationProvider);
            };
        }

        /// <summary>
        /// Both limits switch on IsPhone alone, so IsTablet has no effect on them.
        /// </summary>
        public int MaxClipDurationFree
        {
            get { return IsPhone ? 8 : 32; }
        }

        public int MaxClipDurationPremium
        {
            get { return IsPhone ? 16 : 240; }
        }

        /// <summary>
        /// Example: IsPhone false and isPremium true returns MaxClipDurationPremium, 240; IsPhone
        /// true and isPremium false returns 8.
        /// </summary>
        public int MaxClipDuration(bool isPremium)
        {
            return isPremium ? MaxClipDurationPremium : MaxClipDurationFree;
        }

        /// <summary>
        /// The two flags are independent and both default to false, so the larger non-phone limits
        /// apply until IsPhone is set.
        /// </summary>
        public virtual bool IsPhone { get; set; }
        public virtual bool IsTablet { get; set; }

        #region Passwords

        /// <summary>
        /// Empty by default; subclasses override these to supply the API client credentials.
        /// </summary>
        public virtual string ApiClientSecret
        {
            get { return string.Empty; }
        }

        public virtual string ApiClientId
        {
            get { return string.Empty; }
        }

        #endregion

        /// <summary>
        /// Token, Email and the three External properties pass strings straight through, so a value
        /// never saved reads as whatever GetSetting returns for a missing key.
        /// </summary>
        public String Token
        {
            get { return this.GetSetting(TokenKey); }
            set { this.SaveSetting(TokenKey, value); }
        }

        public String Email
        {
            get { return this.GetSetting(EmailKey); }
            set { this.SaveSetting(EmailKey, value); }
        }

        public String ExternalId
        {
            get { return this.GetSetting(ExternalIdKey); }
            set { this.SaveSetting(ExternalIdKey, value); }
        }

        public String ExternalToken
        {
            get { return this.GetSetting(ExternalTokenKey); }
            set { this.SaveSetting(ExternalTokenKey, value); }
        }

        public String ExternalProvider
        {
            get { return this.GetSetting(ExternalProviderKey); }
            set { this.SaveSetting(ExternalProviderKey, value); }
        }

        public bool WelcomeScreenDone
        {
            get
            {
                var value = GetSetting(WelcomeScreenDoneKey);
                // Convert.ToBoolean accepts "True" or "False" in any case, which matches what
                // value.ToString() writes; any other non-empty text makes it throw
                // FormatException.
                return string.IsNullOrEmpty(value) ? false : Convert.ToBoolean(value);
            }
            set { SaveSetting(WelcomeScreenDoneKey, value.ToString()); }
        }

        public bool WelcomeFacebookScreenDone
        {
            // A null or empty stored value reads as false, as for WelcomeScreenDone.
            get { var value = GetSetting(WelcomeFacebookScreenDoneKey); return !string.IsNullOrEmpty(value) && Convert.ToBoolean(value); }
            set { SaveSetting(WelcomeFacebookScreenDoneKey, value.ToString()); }
        }

        public virtual string VersionInfo { get { return "unknown"; } }

        public virtual string BuildInfo { get { return "unknown"; } }

        /// <summary>
        /// With the default VersionInfo and BuildInfo this reads "unknown (unknown)".
        /// </summary>
        public virtual string VersionAndBuildInfo { get { return VersionInfo + " (" + BuildInfo + ")"; } }

        public int PushTrustActionCount
        {
            get
            {
                int count = 0;
                // If TryParse fails, count is set to 0, so a missing or non-numeric value reads as 0.
                int.TryParse(GetSetting(PushTrustActionCountKey), out count);
                return count;
            }
            set { SaveSetting(PushTrustActionCountKey, value.ToString()); }
        }

        public bool PushNotificationsApproved
        {
            // A null stored value reads as false, because Convert.ToBoolean returns false for a
            // null string.
            get { return Convert.ToBoolean(GetSetting(PushNotificationsApprovedKey)); }
            set { SaveSetting(PushNotificationsApprovedKey, value.ToString()); }
        }

        #region ISettings Members

        /// <summary>
        /// This is an explicit interface implementation, so RatingState can be reached only through
        /// an ISettings reference. A missing or non-numeric value leaves state at 0, which maps to
        /// the enum member whose value is 0.
        /// </summary>
        Enumerations.SoltanixRatingState ISettings.RatingState
        {
            get
            {
                Int32 state = 0;
                Int32.TryParse(GetSetting(RatingStateKey), out state);
                return (Enumerations.SoltanixRatingState)state;
            }
            set
            {
                var state = (Int32)value;
                // Stores the enum's integer value as text; for example, a state with value 2 is
                // saved as "2", and the getter's TryParse reads it back.
                SaveSetting(RatingStateKey, state + String.Empty);
            }
        }

        #endregion
    }
}
