/*
 * Renders how long ago a time was, as localized text taken from a resource type, CommonResources
 * by default.
 */
using System;
using System.Resources;
using Common.Core.Resources;

namespace Common.Core.Utils
{
    public static class DateTimeExtensions
    {
        public static string TimeAgo(this DateTime target, Type resourceType = null)
        {
            var resourceManager = new ResourceManager(resourceType ?? typeof(CommonResources));
            
            // Elapsed time is measured against local DateTime.Now, so the target is expected in
            // local time; a future time counts as zero or negative.
            var timeSpan = new TimeSpan(DateTime.Now.Ticks - target.Ticks);

            if (timeSpan.TotalSeconds <= 0)
                return resourceManager.GetString("DateTimeJustNow");

            if (timeSpan.TotalSeconds < 60)
                return string.Format(resourceManager.GetString("DateTimeSeconds"), timeSpan.Seconds);

            if (timeSpan.TotalMinutes < 60)
                return string.Format(resourceManager.GetString("DateTimeMinutes"), timeSpan.Minutes);

            if (timeSpan.TotalHours < 24)
                return string.Format(resourceManager.GetString("DateTimeHours"), Convert.ToInt32(timeSpan.TotalHours));

            return string.Format(resourceManager.GetString("DateTimeDays"), Convert.ToInt32(timeSpan.TotalDays));
        }

        /// <summary>
        /// A null value yields an empty string; otherwise it defers to the non-nullable overload.
        /// </summary>
        public static string TimeAgo(this DateTime? target, Type resourceType = null)
        {
            if (!target.HasValue)
                return string.Empty;

            return target.Value.TimeAgo(resourceType);
        }
    }
}
