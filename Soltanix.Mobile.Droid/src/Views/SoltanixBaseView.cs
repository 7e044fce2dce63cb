using Android.Gms.Common;
using Com.Adjust.Sdk;
using Common.Core.ViewModels;
using Common.Droid.Views;

namespace Soltanix.Mobile.Droid.Views
{
	/// <summary>
	/// Base of the app's screens: the layout is set by the BaseView convention, and Adjust follows
	/// the screen while Play services are there.
	/// </summary>
	public abstract class SoltanixBaseView<TViewModel> : BaseView<TViewModel>
		where TViewModel : BasePageViewModel
	{
		protected override void OnResume()
		{
			base.OnResume();

			if (GooglePlayServicesAvailable())
				Adjust.OnResume(this);
		}

		protected override void OnPause()
		{
			base.OnPause();

			if (GooglePlayServicesAvailable())
				Adjust.OnPause();
		}

		private bool GooglePlayServicesAvailable()
		{
			return GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this) == ConnectionResult.Success;
		}
	}
}
