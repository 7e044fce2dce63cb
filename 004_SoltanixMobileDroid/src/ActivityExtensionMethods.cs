using System;
using System.Text;
using Android.App;

namespace Soltanix.Mobile.Droid
{
	public static class ActivityExtensionMethods
	{
		public static bool IsPhone(this Activity target)
		{
			// True only when the string resource reads exactly "phone"; IsTablet is its exact
			// negation.
			return target.ApplicationContext.GetString (Resource.Boolean.device_is_tablet) == "phone";
		}

		public static bool IsTablet(this Activity target)
		{
			return target.ApplicationContext.GetString (Resource.Boolean.device_is_tablet) != "phone";
		}
	}
}
