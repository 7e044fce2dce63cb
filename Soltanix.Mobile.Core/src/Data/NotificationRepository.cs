/*
 * Reads notification counts and lists, and marks notifications read, through the shared GET and
 * PUT helpers, exchanging JSON via Json.NET. Read failures fall back to 0 or null instead of
 * throwing. Updates report only a bool, so callers never learn why a request failed.
 */
using Cirrious.CrossCore.Platform;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Data
{
    /// <summary>
    /// Shape of the count response body; only Count is bound.
    /// </summary>
    internal class NotificationCountResult
    {
        public int Count { get; set; }
    }

    public class NotificationRepository : AbstractRepository, INotificationRepository
    {
        public NotificationRepository(ISettings settings) 
            : base(settings)
        {
        }

        /// <summary>
        /// Returns 0 both for a non-success status and for an unparsable body, so a failure looks
        /// like having no notifications. A body of JSON null leaves countResult null, Count then
        /// throws, and the catch logs it and returns 0.
        /// </summary>
        public virtual async Task<int> GetNotificationCount()
        {

            var response = await GetRequest("Notification");
            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                try
                {
                    var countResult = JsonConvert.DeserializeObject<NotificationCountResult>(content);
                    return countResult.Count;
                }
                catch(Exception e)
                {
                    Trace.Trace(MvxTraceLevel.Warning, "NotificationRepository", e.Message);
                    return 0;
                }                
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// maxCount defaults to 99; a non-success status yields null, so callers must null-check.
        /// </summary>
        public virtual async Task<NotificationResult> GetNotifications(int count = 99)
        {
            var response = await GetRequest("Notification?maxCount={0}", count);

            if (response.IsSuccessStatusCode)
            {
                string content = await response.Content.ReadAsStringAsync();
                NotificationResult result = JsonConvert.DeserializeObject<NotificationResult>(content);
                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Sends a PUT with an empty body for the single id.
        /// </summary>
        public virtual async Task<bool> MarkNotificationRead(int id)
        {
            var response = await SendRequest("Notification/{0}", HttpMethod.Put, string.Empty, id);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Sends the whole list as one JSON array in a PUT to the collection endpoint.
        /// </summary>
        public virtual async Task<bool> MarkAllNotificationsRead(List<Notification> notifications)
        {
            string content = JsonConvert.SerializeObject(notifications);
            var response = await SendRequest("Notification", HttpMethod.Put, content);

            return response.IsSuccessStatusCode;
        }

    }
}
