/*
 * Wraps the Composition, UserComposition and TrackComposition endpoints as typed calls, building
 * each relative request path from a template and its arguments and passing it to the inherited
 * list, item, post or raw-request helpers. Feed reads go through one filtered overload, which the
 * parameterless Get and GetTemplates fix to set filter values. Track compositions are read from
 * the raw response here because they deserialize to TrackCompositionModel rather than Composition.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Data
{
	public class CompositionRepository : BaseModelRepository<Composition>, ICompositionRepository
	{
        public CompositionRepository(ISettings settings) : base(settings)
        {
        }

        public async Task<IList<Composition>> Get(FeedFilterType filterType, string query, int since, int page = 1)
        {
            // The placeholders {0} to {3} line up in order with the filter, query, since and page
            // arguments; the enum name is lower-cased, so FeedFilterType.Friends is sent as
            // "friends".
            var model = await GetList("Composition?filtertype={0}&query={1}&since={2}&page={3}", filterType.ToString().ToLower(), query, since, page);

            return model;
        }

        public async Task<IList<Composition>> GetTemplates()
        {
            // Fixed template request with an empty query and no page value.
            var model = await GetList("Composition?filtertype=templates&query=&since=1");
            return model;
        } 

        public override async Task<IList<Composition>> Get()
        {
            // Without arguments this reads the first page of the Friends feed with an empty query
            // and since set to 0.
            var model = await Get(FeedFilterType.Friends, string.Empty, since: 0, page: 1);

            return model;
        }

        public override async Task<Composition> Get(int id)
        {
            var model = await GetItem("Composition/?id={0}&requestedRights=1", id);

            return model;
        }

        public async Task<Composition> PostTrackComposition(UpdateTrackCompositionApiModel composition)
        {
            // The model is serialized to a JSON string here, so Post receives text rather than an
            // object.
            var content = JsonConvert.SerializeObject(composition);

            var model = await Post("TrackComposition", content);

            return model;
        }

        public async Task<IList<Composition>> GetUserCompositions(int userId)
        {
            var model = await GetList("UserComposition/{0}", userId);
        
            return model;
        }

        public async Task<IList<Composition>> GetUserCompositions(int userId, int offset, int count)
        {
            // The URI is formatted here in full, with filter fixed to all, so GetList gets no
            // extra arguments; offset 20 with count 10 asks for the ten items after the first
            // twenty.
            var requestUri = string.Format("UserComposition?userId={0}&offset={1}&count={2}&filter=all", userId, offset, count);

            var model = await GetList(requestUri);

            return model;
        }

        public async Task<Composition> GetUserComposition(int userId, int id)
        {
            var model = await GetItem("UserComposition?userId={0}&id={1}", userId, id);

            return model;
        }

        public async Task<TrackCompositionModel> GetTrackComposition(int id)
        {
            var response = await GetRequest("TrackComposition/?id={0}&requestedRights=2", id);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsStringAsync();
                var track = JsonConvert.DeserializeObject<TrackCompositionModel>(content);

                return track;
            }
            else
            {
                // Any non-success status, not only 401, is raised as UnauthorizedAccessException
                // carrying the response's reason phrase.
                throw new UnauthorizedAccessException(response.ReasonPhrase);
            }
        }
	}
}
