using System;
using System.Resources;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core
{
    public static class DateTimeExtensionsUtc
    {
        public static string TimeAgoUtc(this DateTime target, Type resourceType = null)
        {
            var rm = new ResourceManager(resourceType ?? typeof(Resources.CoreResources));

            // Both sides are compared as local time, so target must be UTC or of unspecified kind;
            // a local target is not shifted. A future time gives a negative span and falls to the
            // just-now text.
            TimeSpan ts = new TimeSpan(DateTime.Now.Ticks - target.ToLocalTime().Ticks);
            string resourceKey;
            if (ts.TotalSeconds <= 0)
            {
                resourceKey = rm.GetString("DateTimeJustNow");
            }
            else if (ts.TotalSeconds < 60)
            {
                // Below one minute Seconds equals the whole seconds, e.g. 42.7 s shows 42.
                resourceKey = string.Format(rm.GetString("DateTimeSeconds"), Convert.ToInt32(ts.Seconds));
            }
            else if (ts.TotalMinutes < 60)
            {
                resourceKey = string.Format(rm.GetString("DateTimeMinutes"), Convert.ToInt32(ts.Minutes));
            }
            else if (ts.TotalHours < 24)
            {
                // TotalHours is rounded, not truncated: 1 h 40 min shows 2.
                resourceKey = string.Format(rm.GetString("DateTimeHours"), Convert.ToInt32(ts.TotalHours));
            }
            else
            {
                // Days round the same way: 1.6 days shows 2.
                resourceKey = string.Format(rm.GetString("DateTimeDays"), Convert.ToInt32(ts.TotalDays));
            }

            return resourceKey;
        }

        /// <summary>
        /// A null date gives an empty string instead of a time-ago text.
        /// </summary>
        public static string TimeAgoUtc(this DateTime? target, Type resourceType = null)
        {
            return target.HasValue ? target.Value.TimeAgoUtc(resourceType) : string.Empty;
        }
    }
}
