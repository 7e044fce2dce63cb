/*
 * Fetches a banner for an ad zone from a remote ad server over an XML-RPC style POST, and later
 * reports a view by hitting the banner's log URL. GetZoneInfo builds the request body with
 * ZoneRequestObject, posts it, and reads the reply's name/value members into a BmBanner. The
 * LogUrl filled there is what TrackView later requests, so GetZoneInfo must succeed before a view
 * can be tracked. Both network methods catch every exception and route it through TraceException
 * instead of letting it reach the caller.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using System.Net.Http;

namespace Common.Core.Ads
{
    public class BmAdService
    {
        /// <summary>
        /// Resolves the trace service from the MvvmCross IoC container on each call; the empty
        /// catch means a missing or failing trace service is ignored, so error reporting can never
        /// throw into the calling request code.
        /// </summary>
        private static void TraceException(Exception ex, string message)
        {
            try
            {
                var traceService = Mvx.Resolve<IMvxTrace>();
                traceService.Trace(MvxTraceLevel.Error, "BmAdService", message, ex);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds the XML-RPC methodCall body with the zone id as the second parameter;
        /// string.Format replaces the {0} placeholder, so zone 42 becomes "zone:42". The body has
        /// no other braces, so the format call cannot trip on literal ones.
        /// </summary>
        private static string ZoneRequestObject(int zoneId)
        {
            var requestObject = "";
            requestObject += "<methodCall><methodName>openads.view</methodName><params>";
            requestObject += "<param><value><struct>";
            requestObject += "<member><name>remote_addr</name><value><string>adprovider.example </string></value></member>";
            requestObject += "<member><name>cookies</name><value><array></array></value></member>";
            requestObject += "</struct></value></param>";
            requestObject += "<param><value><string>zone:{0}</string></value></param>";
            requestObject += "<param><value><int>0</int></value></param>";
            requestObject += "<param><value><string></string></value></param>";
            requestObject += "<param><value><string></string></value></param>";
            requestObject += "<param><value><boolean>false</boolean></value></param>";
            requestObject += "<param><value><array></array></value></param>";
            requestObject += "</params></methodCall>";

            return string.Format(requestObject, zoneId);
        }

        /// <summary>
        /// Fire-and-forget GET to the banner's LogUrl; the response is not inspected, and any
        /// failure, including a null LogUrl, is traced and dropped.
        /// </summary>
        public static async void TrackView(BmBanner banner)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var request = new HttpRequestMessage(HttpMethod.Get, banner.LogUrl);
                    await client.SendAsync(request);
                }
                catch (Exception ex)
                {
                    TraceException(ex, "Error in TrackView");
                }
            }
        }

        /// <summary>
        /// Returns the parsed banner, or null when the status is not successful or anything throws,
        /// such as a network error or malformed XML.
        /// </summary>
        public static async Task<BmBanner> GetZoneInfo(int zoneId)
        {
            using (var client = new HttpClient())
            {
                try
                {
                    var requestObject = ZoneRequestObject(zoneId);

                    var request = new HttpRequestMessage(HttpMethod.Post, "http://ads.adprovider.example/www/delivery/axmlrpc.php");
                    request.Content = new StringContent(requestObject, Encoding.UTF8, "text/plain");

                    using (var response = await client.SendAsync(request))
                    {
                        if (response.IsSuccessStatusCode)
                        {
                            using (var content = await response.Content.ReadAsStreamAsync())
                            {
                                var xmlResponse = XElement.Load(content);
                                // Every member element in the reply is visited; each yields its
                                // first name descendant and first string descendant, so members
                                // whose value is not a string element are skipped.
                                var items = xmlResponse.DescendantsAndSelf("member");
                                var result = new BmBanner();
                                foreach (var item in items)
                                {
                                    var name = item.DescendantsAndSelf("name").FirstOrDefault();
                                    var value = item.DescendantsAndSelf("string").FirstOrDefault();

                                    if (name != null && value != null)
                                    {
                                        var intValue = 0;
                                        switch (name.Value)
                                        {
                                            case "bannerContent":
                                                result.Content = value.Value;
                                                break;
                                            case "clickUrl":
                                                result.ClickUrl = value.Value;
                                                break;
                                            case "logUrl":
                                                result.LogUrl = value.Value;
                                                break;
                                            case "width":
                                                // Width and height arrive as strings; an unparseable
                                                // value leaves the property at 0.
                                                if (int.TryParse(value.Value, out intValue))
                                                    result.Width = intValue;
                                                break;
                                            case "height":
                                                if (int.TryParse(value.Value, out intValue))
                                                    result.Height = intValue;
                                                break;
                                        }
                                    }
                                }

                                return result;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    TraceException(ex, string.Format("Error in GetZoneInfo({0})", zoneId));
                }

                return null;
            }
        }

    }
}
