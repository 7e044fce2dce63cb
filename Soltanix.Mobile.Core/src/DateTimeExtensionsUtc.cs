/*
 * Formats how long ago a UTC-interpreted time was as localized text. It picks a seconds, minutes,
 * hours or days resource string from the given resource type or CoreResources. The nullable
 * overload forwards to it, or returns an empty string for null.
 */
using System;
using System.Resources;
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core
{
    public static class DateTimeExtensionsUtc
    {
        public static string TimeAgoUtc(this DateTime target, Type resourceType = null)
        {
            var resourceManager = new ResourceManager(resourceType ?? typeof(Resources.CoreResources));

            // Both sides are compared in local ticks, and ToLocalTime treats an Unspecified kind
            // as UTC. A target in the future gives a non-positive span and so shows the just-now
            // text.
            TimeSpan elapsed = new TimeSpan(DateTime.Now.Ticks - target.ToLocalTime().Ticks);
            string timeAgoText;
            if (elapsed.TotalSeconds <= 0)
            {
                timeAgoText = resourceManager.GetString("DateTimeJustNow");
            }
            else if (elapsed.TotalSeconds < 60)
            {
                timeAgoText = string.Format(resourceManager.GetString("DateTimeSeconds"), elapsed.Seconds);
            }
            else if (elapsed.TotalMinutes < 60)
            {
                timeAgoText = string.Format(resourceManager.GetString("DateTimeMinutes"), elapsed.Minutes);
            }
            else if (elapsed.TotalHours < 24)
            {
                // Convert.ToInt32 rounds to the nearest even number instead of truncating, so 1.5
                // h shows 2 and 23.6 h shows 24.
                timeAgoText = string.Format(resourceManager.GetString("DateTimeHours"), Convert.ToInt32(elapsed.TotalHours));
            }
            else
            {
                timeAgoText = string.Format(resourceManager.GetString("DateTimeDays"), Convert.ToInt32(elapsed.TotalDays));
            }

            return timeAgoText;
        }

        public static string TimeAgoUtc(this DateTime? target, Type resourceType = null)
        {
            return target.HasValue ? target.Value.TimeAgoUtc(resourceType) : string.Empty;
        }
    }
}
