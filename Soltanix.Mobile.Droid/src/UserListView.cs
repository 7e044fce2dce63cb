/*
 * Declares the portrait-locked user list screen, bound to UserListViewModel through
 * SoltanixBaseView with nothing added.
 */
using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Droid.Controls;
using Soltanix.Mobile.Droid.Views;
using Android.Views;
using Cirrious.MvvmCross.ViewModels;

namespace Soltanix.Mobile.Droid
{
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserListView : SoltanixBaseView<UserListViewModel>
    {
    }
}
