// Stand-in for the Android halves of the MvvmCross 3 plugins File, Share, PictureChooser and of Chance's UserInteraction plugin.
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore.Plugins;

namespace Cirrious.MvvmCross.Plugins.File
{
	/// <summary>Registers IMvxFileStore on the app's files folder.</summary>
	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();
		public void EnsureLoaded()
		{
			if (!Mvx.CanResolve<IMvxFileStore>()) Mvx.RegisterSingleton<IMvxFileStore>(new MvxFileStore(ActivityHost.Application.FilesDir.AbsolutePath));
		}
	}
}

namespace Cirrious.MvvmCross.Plugins.Share
{
	/// <summary>Shares text through an ACTION_SEND chooser.</summary>
	public class MvxShareTask : IMvxShareTask
	{
		/// <summary>
		/// Only ShareLink is defined here, while the MvvmCross IMvxShareTask also declares
		/// ShareShort for sharing plain text.
		/// </summary>
		public void ShareLink(string title, string message, string link) { Share(title, string.IsNullOrEmpty(message) ? link : message + " " + link); }

		static void Share(string subject, string text)
		{
			var intent = new Intent(Intent.ActionSend).SetType("text/plain").PutExtra(Intent.ExtraText, text ?? "");
			if (subject != null) intent.PutExtra(Intent.ExtraSubject, subject);
			ActivityHost.RunOnUiThread(() => (Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity ?? (Context)ActivityHost.Application).StartActivity(Intent.CreateChooser(intent, null)));
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();
		public void EnsureLoaded() { if (!Mvx.CanResolve<IMvxShareTask>()) Mvx.RegisterSingleton<IMvxShareTask>(new MvxShareTask()); }
	}
}

namespace Cirrious.MvvmCross.Plugins.PictureChooser
{
	/// <summary>The app resolves the task but picks its pictures through intents, so it chooses nothing itself.</summary>
	public class MvxPictureChooserTask : IMvxPictureChooserTask { }

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();
		public void EnsureLoaded() { if (!Mvx.CanResolve<IMvxPictureChooserTask>()) Mvx.RegisterSingleton<IMvxPictureChooserTask>(new MvxPictureChooserTask()); }
	}
}

namespace Chance.MvvmCross.Plugins.UserInteraction
{
	/// <summary>Alerts and confirmations as AlertDialogs on the top activity.</summary>
	public class UserInteraction : IUserInteraction
	{
		public void Alert(string message, Action done = null, string title = "", string okButton = "OK")
		{
			Show(b => b.SetTitle(title).SetMessage(message).SetPositiveButton(okButton, (s, e) => done?.Invoke()));
		}

		public Task AlertAsync(string message, string title = "", string okButton = "OK")
		{
			var tcs = new TaskCompletionSource<bool>();
			Alert(message, () => tcs.TrySetResult(true), title, okButton);
			return tcs.Task;
		}

		public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
		{
			var tcs = new TaskCompletionSource<bool>();
			Show(b => b.SetTitle(title).SetMessage(message)
				.SetPositiveButton(okButton, (s, e) => tcs.TrySetResult(true))
				.SetNegativeButton(cancelButton, (s, e) => tcs.TrySetResult(false)));
			return tcs.Task;
		}

		static void Show(Func<AlertDialog.Builder, AlertDialog.Builder> build)
		{
			ActivityHost.RunOnUiThread(() =>
			{
				var activity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
				if (activity != null) build(new AlertDialog.Builder(activity)).SetCancelable(false).Show();
			});
		}
	}

	public class PluginLoader : IMvxPluginLoader
	{
		public static readonly PluginLoader Instance = new PluginLoader();
		public void EnsureLoaded() { if (!Mvx.CanResolve<IUserInteraction>()) Mvx.RegisterSingleton<IUserInteraction>(new UserInteraction()); }
	}
}

namespace Cirrious.MvvmCross.ExtensionMethods
{
	public static class MvxViewModelExtensions { }
}
