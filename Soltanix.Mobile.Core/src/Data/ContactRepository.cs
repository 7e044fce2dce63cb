/*
 * Serializes a Contact to JSON and sends it as a POST to the "Contact" endpoint through the base
 * class's SendRequest. A success status yields true, and any other status throws with the
 * response's reason phrase.
 */
using System;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using System.Net.Http;

namespace Soltanix.Mobile.Core.Data
{
	public class ContactRepository : AbstractRepository, IContactRepository
	{
		public ContactRepository (ISettings settings) : base(settings)
		{
		}

		public async Task<bool> Post (Contact contactData)
		{
			var jsonData = JsonConvert.SerializeObject (contactData);

			var response = await SendRequest ("Contact", HttpMethod.Post, data: jsonData);

			if (response.IsSuccessStatusCode)
			{
				return true;
			}

			throw new UnauthorizedAccessException (response.ReasonPhrase);
		}
	
	}
}
