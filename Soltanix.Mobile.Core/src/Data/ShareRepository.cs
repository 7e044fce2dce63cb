/*
 * Posts a ShareModel as JSON to the Share endpoint and throws on any non-success status.
 */
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using System.Net.Http;

namespace Soltanix.Mobile.Core.Data
{
    public class ShareRepository : AbstractRepository, IShareRepository
    {
        public ShareRepository(ISettings settings) : base(settings)
        {
        }

        public async Task Post(ShareModel shareModel)
        {
            string content = JsonConvert.SerializeObject(shareModel);
            var response = await SendRequest("Share", HttpMethod.Post, content);

            if (!response.IsSuccessStatusCode)
            {
                // The message is the status enum name, e.g. 404 gives "NotFound", not the response
                // body.
                throw new Exception(response.StatusCode.ToString());
            }
        }
    }
}
