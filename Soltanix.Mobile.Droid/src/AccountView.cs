/*
 * Declares the portrait-locked account screen over AccountViewModel; NoHistory drops it from the
 * back stack once the user navigates away.
 */
using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true )]
    public class AccountView : SoltanixBaseView<AccountViewModel>
    {
    }
}
