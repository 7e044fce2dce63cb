/*
 * Reads and changes user data on the remote API through the inherited request helpers.
 * UpdateProfile posts the profile fields as JSON. GetProfile loads a profile and then, in a second
 * request, the compositions for that user. PostRelation and DeleteRelation create and remove a
 * relation for a given id. Failed status codes become null or false, and a warning trace is
 * written except in UpdateProfile and in the not-found case of GetProfile.
 */
using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core.Data
{
    using Enumerations;
    using Models;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;

    public class UserRepository : AbstractRepository, IUserRepository
    {
        public UserRepository(ISettings settings)
            : base(settings) { }

        /// <summary>
        /// Sends the three fields as one JSON object and returns the raw response body as a string,
        /// or null when the server did not accept it.
        /// </summary>
        public async Task<object> UpdateProfile(string firstname, string lastname, string language)
        {
            Dictionary<string, string> postDictionary = new Dictionary<string, string>
			{
				{ "Firstname", firstname },
				{ "Lastname", lastname },
				{ "Language", language }
			};

            // The dictionary keys become the JSON property names, giving a body shaped like
            // {"Firstname":...,"Lastname":...,"Language":...}.
            var postContent = Newtonsoft.Json.JsonConvert.SerializeObject(postDictionary);
            var response = await this.SendRequest("UpdateProfilesettings", HttpMethod.Post, postContent);

            // The body string is returned typed as object, so callers must cast it themselves.
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
        }

        public async Task<Profile> GetProfile(int id)
        {
            // An id of zero returns null at once and sends no request.
            if (id == 0)
                return null;

            var response = await this.GetRequest("UserProfile/{0}", id);
            var profile = null as Profile;

            if (response.IsSuccessStatusCode)
            {
                var stringContent = await response.Content.ReadAsStringAsync();
                profile = Newtonsoft.Json.JsonConvert.DeserializeObject<Profile>(stringContent);
                
                // ... und die dazugehörige Collection
                var compositionListResponse = await this.GetRequest("UserComposition?userId={0}&filter=", id);
                
                // If the composition request fails, the profile is still returned, with an empty
                // collection instead of an unset CompositionList.
                if (compositionListResponse.IsSuccessStatusCode)
                {
                    var compositionsContent = await compositionListResponse.Content.ReadAsStringAsync();
                    profile.CompositionList = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.ObjectModel.ObservableCollection<Composition>>(compositionsContent);
                }
                else
                {
                    profile.CompositionList = new System.Collections.ObjectModel.ObservableCollection<Composition>();
                }
            }
            else if (response.StatusCode == HttpStatusCode.NotFound)
            {
                // A not-found response is treated as an expected outcome, so it yields null
                // without a trace.
                profile = null;
            }
            else
            {
                // Any other failing status is logged as a warning and also yields null.
                Trace.Trace(Cirrious.CrossCore.Platform.MvxTraceLevel.Warning, "UserRepository", string.Format("GetProfile({0}) returned unexpected HttpStatusCode: {1}", id, response.StatusCode));
                profile = null;
            }

            return profile;
        }

        public async Task<bool> PostRelation(int id)
        {
            // The request has an empty body; only the id in the route identifies the relation.
            var response = await this.SendRequest("UserRelation/{0}", HttpMethod.Post, string.Empty, id);

            if (response.IsSuccessStatusCode == false)
            {
                Trace.Trace(Cirrious.CrossCore.Platform.MvxTraceLevel.Warning, "UserRepository", string.Format("PostRelation({0}) returned unexpected HttpStatusCode: {1}", id, response.StatusCode));
            }

            // A failure has already been traced above, so the caller only gets the flag.
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteRelation(int id)
        {
            // Mirrors PostRelation with the DELETE method, using the same route and empty body.
            var response = await this.SendRequest("UserRelation/{0}", HttpMethod.Delete, string.Empty, id);

            if (response.IsSuccessStatusCode == false)
            {
                Trace.Trace(Cirrious.CrossCore.Platform.MvxTraceLevel.Warning, "UserRepository", string.Format("DeleteRelation({0}) returned unexpected HttpStatusCode: {1}", id, response.StatusCode));
            }

            return response.IsSuccessStatusCode;
        }
    }
}
