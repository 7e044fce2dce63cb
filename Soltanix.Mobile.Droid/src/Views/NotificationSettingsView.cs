/*
 * Two portrait activities with no code of their own; all their behaviour comes from
 * SoltanixBaseView and the given view models.
 */
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
	[Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
	public class NotificationSettingsView : SoltanixBaseView<NotificationSettingsViewModel> { }

	[Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
	public class NotificationSettingPageView : SoltanixBaseView<NotificationSettingPageViewModel> { }
}
