/*
 * Base for platform settings storage that keeps the start count and rating state as strings under
 * fixed keys. Subclasses must override GetSetting and SaveSetting, which throw here, before
 * StartCount or RatingState can be used.
 */
using System;
using System.Threading.Tasks;
using Common.Core.Enumerations;
using Common.Core.Services.OAuth;

namespace Common.Core.Services
{
    public abstract class AbstractSettings : ICoreSettings
    {
        /// <summary>
        /// Storage keys under which the two typed properties are saved.
        /// </summary>
        protected static string StartCountKey = "StartCount";
        protected static string RatingStateKey = "RatingState";

        public string AppName { get; private set; }

        protected AbstractSettings(string appName)
        {
            AppName = appName;
        }

        public int StartCount
        {
            get
            {
                int result;
                // A missing or non-numeric stored value leaves result at 0, so a first run reads
                // 0.
                int.TryParse(GetSetting(StartCountKey), out result);

                return result;
            }
            set
            {
                SaveSetting(StartCountKey, value.ToString());
            }
        }

        public RatingState RatingState
        {
            get
            {
                RatingState result;
                // An unparseable or missing value leaves result as default(RatingState), the
                // enum's zero value.
                Enum.TryParse(GetSetting(RatingStateKey), out result);
                return result;
            }
            set
            {
                SaveSetting(RatingStateKey, value.ToString());
            }
        }

        public virtual Task<string> GetAppDataFolder(string relativeName)
        {
            throw new NotImplementedException();
        }

        public string GetOAuthClientId(OAuthProvider authenticationProvider)
        {
            throw new NotImplementedException();
        }

        public string GetOAuthRedirectUrl(OAuthProvider authenticationProvider)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Empty by default, so a subclass that doesn't override it supplies no key.
        /// </summary>
        public virtual string BugsenseKey
        {
            get { return string.Empty; }            
        }

        public virtual string AnalyticsCode
        {
            get { return string.Empty; }
        }

        protected virtual void SaveSetting(string key, string value)
        {
            throw new NotImplementedException();
        }

        protected virtual string GetSetting(string key)
        {
            throw new NotImplementedException();
        }

        public virtual string VersionInfo
        {
            get { throw new NotImplementedException(); }
        }
    }
}
