using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
    /// <summary>
    /// Premium screen: the subscription state from the account, and upgrade, extend and restore.
    /// </summary>
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PremiumView : SoltanixBaseView<PremiumViewModel>
    {
    }
}
