/*
 * Launcher activity that shows the splash layout while MvvmCross starts up; NoHistory keeps it off
 * the back stack.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Cirrious.MvvmCross.Droid.Views;
using Soltanix.Mobile.Droid.Utils;

namespace Soltanix.Mobile.Droid
{
	[Activity(
		Label = "soltanix",
		MainLauncher = true,
		Icon = "@drawable/ic_launcher",
		NoHistory = true)]
	public class SplashScreen
		: MvxSplashScreenActivity
	{
		public SplashScreen()
			: base(Resource.Layout.SplashScreen)
		{
		}

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// Each launch empties the temp folder by recreating it, after base startup.
			FileSystem.RecreateFolder(FileSystem.TempFolder(new ContextWrapper(this.ApplicationContext)));
		}
	}
}
