/*
 * Carries a share request for item Id: the chosen ShareModes, a message, and recipient lists by
 * user id, email, mobile number or FbFriends id.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Soltanix.Mobile.Core.Models
{
    using Soltanix.Mobile.Core.Enumerations;

    public class ShareModel
    {
        public ShareModel()
        {
        }

        public int Id { get; set; }

        public List<ShareMode> ShareModes { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// Null lists are left out of the JSON that Newtonsoft.Json writes, rather than being sent
        /// as null.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<int> UserIds { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Email { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<string> Mobile { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<long> FbFriends { get; set; }

        [DefaultValue("")]
        public string FbShareMode { get; set; }
    }
}
