using System;
using System.Text;
using Android.App;

namespace Soltanix.Mobile.Droid
{
	public static class ActivityExtensionMethods
	{
		public static bool IsPhone(this Activity target)
		{
			// The device_is_tablet bool resource is true on sw600dp screens; IsTablet is its exact
			// negation.
			return !target.ApplicationContext.Resources.GetBoolean (Resource.Boolean.device_is_tablet);
		}

		public static bool IsTablet(this Activity target)
		{
			return target.ApplicationContext.Resources.GetBoolean (Resource.Boolean.device_is_tablet);
		}
	}
}
