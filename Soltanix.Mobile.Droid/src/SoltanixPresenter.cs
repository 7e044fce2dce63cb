/*
 * Android view presenter that changes two navigation cases: closing a tabbed view model also
 * closes the current activity's view model, and showing the login/register or main screen clears
 * the back stack.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Cirrious.CrossCore.Core;
using Cirrious.MvvmCross.Droid.Views;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.ViewModels;
using Android.Content;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.MvvmCross.Views;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.CrossCore.Platform;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	public class SoltanixPresenter : MvxAndroidViewPresenter
	{
		public SoltanixPresenter() : base()
		{
		}

		public override void Close (IMvxViewModel toClose)
		{
			if(toClose is IMvxAndroidTabbedView)
			{
				var activity = this.Activity;
				if (activity == null)
				{
					MvxTrace.Trace(MvxTraceLevel.Warning, "Cannot close viewmodel - no current activity");
					return;
				}

				var view = activity as IMvxView;
				if (view == null)
				{
					MvxTrace.Trace(MvxTraceLevel.Warning, "Cannot close viewmodel - no current activity");
					return;
				}

				var activityViewModel = view.ReflectionGetViewModel();
				// When the tabbed view model is not the activity's own, the activity's model is
				// closed first and toClose is closed below.
				if(toClose != activityViewModel)
					base.Close (activityViewModel);
			}

			base.Close (toClose);
		}

		protected override void Show (Intent intent)
		{
			if (intent != null && intent.Component != null) {
				// ClearTop with ClearTask starts these screens in a fresh task, so the back button
				// does not return to earlier screens.
				if (intent.Component.ClassName.EndsWith (".LoginRegisterView") || intent.Component.ClassName.EndsWith (".MainView"))
					intent.AddFlags (ActivityFlags.ClearTop | ActivityFlags.ClearTask);
			}

			base.Show (intent);
		}
	}
}
