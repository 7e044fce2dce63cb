/*
 * Sends an abuse report to the server's Abuse endpoint, with the AbuseApiModel serialized to JSON
 * as the request body.
 */
using System;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Newtonsoft.Json;

namespace Soltanix.Mobile.Core.Data
{
	public class AbuseRepository : AbstractRepository, IAbuseRepository
	{
		public AbuseRepository (ISettings settings) : base (settings)
		{
		}

		public async Task Post (AbuseApiModel abuseApiModel)
		{
			string jsonRequest = JsonConvert.SerializeObject (abuseApiModel);

			var response = await SendRequest ("Abuse", System.Net.Http.HttpMethod.Post, jsonRequest);
			// Nothing is read from a successful response; any other status is thrown as an
			// Exception whose message is the status code name.
			if (!response.IsSuccessStatusCode) {
				throw new Exception (response.StatusCode.ToString ());
			} 
		}
	}
}
