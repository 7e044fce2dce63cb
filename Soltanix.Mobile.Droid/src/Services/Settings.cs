/*
 * Provides the Android values that the shared settings base class asks for. Key/value storage and
 * the app data folder are handed to helper methods called on this instance. Device type and
 * version text are read through the context given to the constructor, so that context must be set
 * before any of those properties is read.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.Content;
using Common.Core.Services;
using Soltanix.Mobile.Core.Services;
using Common.Droid.Services;
using AndroidTextUtils = global::Android.Text.TextUtils;
using Java.IO;
using Android.Content.PM;
using Android.Graphics;

namespace Soltanix.Mobile.Droid.Services
{
    /// <summary>
    /// Android settings: keys come from constants and storage goes through Android helper
    /// extensions.
    /// </summary>
    public class Settings : Soltanix.Mobile.Core.Services.AbstractSettings
    {
        private Context _context;

        public Settings(Context context)
        {
            // The context is kept for the object's lifetime and is queried again on every property
            // read.
            this._context = context;
        }

        public override string ApiClientSecret
        {
            get { return "YOUR_API_CLIENT_SECRET"; }
        }

        public override string ApiClientId
        {
            get { return "YOUR_API_CLIENT_ID"; }
        }

        public override string BugsenseKey
        {
            get
            {
                return "YOUR_BUGSENSE_KEY";
            }
        }

        protected override void SaveSetting(string key, string value)
        {
            this.SaveAndroidSetting(key, value);
        }

        protected override string GetSetting(string key)
        {
            return this.GetAndroidSetting(key);
        }

        public async override Task<string> GetAppDataFolder(string relativeName)
        {
            // The helper's folder path is awaited and returned unchanged, with relativeName passed
            // through as given.
            return await this.GetAndroidAppDataFolder(relativeName);
        }

        public override bool IsPhone
        {
            // The string resource device can differ by resource qualifier; any value other than
            // "phone" counts as a tablet.
            get { return _context.GetString(Resource.String.device) == "phone"; }
        }

        public override bool IsTablet
        {
            // This is the exact negation of IsPhone, so exactly one of the two is true for any
            // resource value.
            get { return _context.GetString(Resource.String.device) != "phone"; }
        }

        public override string VersionInfo
        {
            get
            {
                // A flags value of 0 asks for basic package information only, and it is fetched
                // again on each read.
                var packageInfo = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
                // Example: a VersionName of 1.2 gives "Version: 1.2", and a null VersionName gives
                // "Version: ".
                return string.Format("Version: {0}", packageInfo.VersionName);
            }
        }

        public override string BuildInfo
        {
            get
            {
                var packageInfo = _context.PackageManager.GetPackageInfo(_context.PackageName, 0);
                // VersionCode is the integer build number, while VersionName is the text shown to
                // users.
                return string.Format("{0}", packageInfo.VersionCode);
            }
        }

        public override string VersionAndBuildInfo
        {
            get
            {
                // Example: "Version: 1.2 (34)".
                return VersionInfo + " (" + BuildInfo + ")";
            }
        }
    }
}
