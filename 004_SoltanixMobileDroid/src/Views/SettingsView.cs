using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
    /// <summary>
    /// Settings screen, locked to portrait like most screens here.
    /// </summary>
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsView : SoltanixBaseView<SettingsViewModel>
    {
    }
}
