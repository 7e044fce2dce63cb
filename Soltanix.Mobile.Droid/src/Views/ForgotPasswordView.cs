/*
 * Portrait-only forgot-password activity that shows its layout once the view model is set;
 * NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
	[Activity(
			Label = "soltanix", 
			ScreenOrientation = ScreenOrientation.Portrait,
			NoHistory=true
		)]			
	public class ForgotPasswordView : SoltanixBaseView<ForgotPasswordViewModel>
	{
		public ForgotPasswordView ()
		{
		}

		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			SetContentView(Resource.Layout.ForgotPasswordView);
		}
	
	}
}
