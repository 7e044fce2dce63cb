/*
 * Loads text-to-speech setup data, meaning voices, suggestion categories and the user language,
 * and asks the server to render a TtsRequest, which comes back as a CompositionElementModel. Both
 * calls go to the TextToSpeech endpoint: GET for setup and POST for rendering.
 */
using System;
using Soltanix.Mobile.Core.Data;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using System.Net.Http;
using Newtonsoft.Json;

namespace Soltanix.Mobile.Core.Data
{
	public class TtsRepository : AbstractRepository, ITtsRepository
	{
		public TtsRepository (ISettings settings) : base (settings)
		{
		}

		public async Task<TtsSetupResult> Get ()
		{
			var response = await GetRequest ("TextToSpeech");
			if (response.IsSuccessStatusCode) {
				var json = await response.Content.ReadAsStringAsync ();
				var result = JsonConvert.DeserializeObject<TtsSetupResult> (json);
				return result;
			} else {
				// Any failed status, whatever its code, is raised as UnauthorizedAccessException
				// with only the reason phrase, so callers cannot tell one status from another by
				// the exception type.
				throw new UnauthorizedAccessException (response.ReasonPhrase);
			}
		}

		public async Task<CompositionElementModel> Post (TtsRequest req)
		{
			string jsonRequest = JsonConvert.SerializeObject (req);

			var response = await SendRequest ("TextToSpeech", HttpMethod.Post, jsonRequest);
			if (response.IsSuccessStatusCode) {
				var json = await response.Content.ReadAsStringAsync ();
				var result = JsonConvert.DeserializeObject<CompositionElementModel> (json);
				return result;
			} else {
				throw new UnauthorizedAccessException (response.ReasonPhrase);
			}
		}
	}
}
