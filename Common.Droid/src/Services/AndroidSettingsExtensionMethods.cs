/*
 * Extension methods on AbstractSettings that store and read string preferences and look up app
 * folders and version text. Preferences are kept in a private SharedPreferences file named after
 * the settings' AppName, so saves and reads share the same store.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Provider;
using Common.Core.Services;
using Environment = System.Environment;

namespace Common.Droid.Services {
	public static class AndroidSettingsExtensionMethods {
		public static void SaveAndroidSetting(this AbstractSettings settings, string key, string value) {
			// Every call opens the same private preferences file, keyed by AppName, so this method
			// and GetAndroidSetting see the same values.
			ISharedPreferences preferences	= Application.Context.GetSharedPreferences(settings.AppName, FileCreationMode.Private);
			ISharedPreferencesEditor editor	= preferences.Edit();
			editor.PutString(key, value);
			// Commit writes the change synchronously before returning.
			editor.Commit();
		}

		public static string GetAndroidSetting(this AbstractSettings settings, string key) {
			ISharedPreferences preferences = Application.Context.GetSharedPreferences(settings.AppName, FileCreationMode.Private);
			// A key that was never saved yields an empty string, not null.
			return preferences.GetString(key, string.Empty);
		}

		public static async Task<string> GetAndroidAppDataFolder(this AbstractSettings settings, string relativeName) {
			// Builds the path under the app's Personal folder, so relativeName "cache" gives
			// "<Personal>/cache".
			var folder = System.IO.Path.Combine (Environment.GetFolderPath (Environment.SpecialFolder.Personal), relativeName);
			// The directory is created synchronously here. The task below only hands back the path
			// that is already known.
			if (!Directory.Exists (folder))
				Directory.CreateDirectory (folder);
			return await Task.Factory.StartNew(() =>
				folder
			);
		}

		public static string GetAndroidVersionInfo(this AbstractSettings settings, Context context) { 
			PackageInfo pInfo = context.PackageManager.GetPackageInfo(context.PackageName, 0);
			// For example, version name 1.2 with version code 7 gives "Version: 1.2 Build 7".
			return string.Format ("Version: {0} Build {1}", pInfo.VersionName, pInfo.VersionCode);
		}
	}
}
