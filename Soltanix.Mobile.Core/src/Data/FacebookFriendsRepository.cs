/*
 * Reads the current user's friend list from the FacebookFriends endpoint and deserializes the JSON
 * body into a list of User models, turning any unsuccessful response into an exception.
 */
using System;
using System.Collections.Generic;

using System.Threading.Tasks;
using System.Net.Http;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Models;
using Newtonsoft.Json;

namespace Soltanix.Mobile.Core.Data
{
    public class FacebookFriendsRepository : AbstractRepository, IFacebookFriendsRepository
    {
        public FacebookFriendsRepository(ISettings settings):
            base(settings)
        {


        }

        public async Task<List<User> > Get()
        {
            var response = await GetRequest("FacebookFriends");

            if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsStringAsync();
                    // The body is expected to be a JSON array of users; each element becomes one
                    // User.
                    var friends = JsonConvert.DeserializeObject<List<User> >(content);

                    return friends;
                }
                else
                {
                    // Every non-success status code ends here, so callers see
                    // UnauthorizedAccessException even when the cause was not authorization.
                    throw new UnauthorizedAccessException (response.ReasonPhrase);
                }
          
        }
    }
}
