/*
 * Declares the notifications screen over NotificationsViewModel, with default activity settings.
 */
using Android.App;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{
    [Activity]
    public class NotificationsView : SoltanixBaseView<NotificationsViewModel>
    {
    }
}
