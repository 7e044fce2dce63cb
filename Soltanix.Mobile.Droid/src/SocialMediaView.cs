/*
 * Portrait activity for the social media settings view model; this class adds nothing to the base
 * view.
 */
using Android.App;
using Android.OS;
using Cirrious.MvvmCross.Binding.BindingContext;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	[Activity (Label = "soltanix", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]			
	public class SocialMediaView : SoltanixBaseView<SocialMediaViewModel>
	{
		public SocialMediaView ()
		{
		}
	}
}
