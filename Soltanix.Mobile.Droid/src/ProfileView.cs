/*
 * Declares the portrait-locked profile screen; all its behaviour comes from SoltanixBaseView over
 * ProfileViewModel.
 */
using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProfileView : SoltanixBaseView<ProfileViewModel>
    {
    }
}
