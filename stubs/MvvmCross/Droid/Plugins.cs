// Stand-in for the Android halves of the MvvmCross 3 plugins File, Share, PictureChooser and of Chance's UserInteraction plugin.
using System;
using System.IO;
using System.Linq;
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
		public void ShareShort(string message) { Share(null, message); }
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
	/// <summary>The user picks the pictures of a folder in turn (PictureFolder, set by the device); none there means cancelled.</summary>
	public class MvxPictureChooserTask : IMvxPictureChooserTask
	{
		static int _next;
		public static string PictureFolder { get; set; }

		public void ChoosePictureFromLibrary(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled) { Choose(pictureAvailable, assumeCancelled); }
		public void TakePicture(int maxPixelDimension, int percentQuality, Action<Stream> pictureAvailable, Action assumeCancelled) { Choose(pictureAvailable, assumeCancelled); }

		static void Choose(Action<Stream> pictureAvailable, Action assumeCancelled)
		{
			var ext = new[] { ".png", ".jpg", ".jpeg", ".gif", ".bmp" };
			var files = PictureFolder != null && Directory.Exists(PictureFolder)
				? Directory.GetFiles(PictureFolder).Where(f => ext.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f).ToArray() : new string[0];
			ActivityHost.Post(() =>
			{
				if (files.Length == 0) { assumeCancelled?.Invoke(); return; }
				using (var stream = new MemoryStream(System.IO.File.ReadAllBytes(files[_next++ % files.Length]))) pictureAvailable(stream);
			});
		}
	}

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

		public void Confirm(string message, Action<bool> answer, string title = null, string okButton = "OK", string cancelButton = "Cancel")
		{
			Show(b => b.SetTitle(title).SetMessage(message)
				.SetPositiveButton(okButton, (s, e) => answer?.Invoke(true))
				.SetNegativeButton(cancelButton, (s, e) => answer?.Invoke(false)));
		}

		public Task<bool> ConfirmAsync(string message, string title = "", string okButton = "OK", string cancelButton = "Cancel")
		{
			var tcs = new TaskCompletionSource<bool>();
			Confirm(message, ok => tcs.TrySetResult(ok), title, okButton, cancelButton);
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
	public static class MvxViewModelExtensions
	{
		/// <summary>The view model shown by an activity, if it shows one.</summary>
		public static ViewModels.IMvxViewModel ViewModelOf(this Activity activity) { return (activity as Views.IMvxView)?.ViewModel; }
	}
}
