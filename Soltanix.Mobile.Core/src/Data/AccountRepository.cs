/*
 * Account calls against the API: reading the profile, changing email and password, and
 * registering. Each method builds its JSON from a string dictionary, goes through the base class
 * helpers, and turns any non-success status into UnauthorizedAccessException. Callers therefore
 * see one exception type for 401, 417 and other failures alike.
 */
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Data
{
    public class AccountRepository
        : AbstractRepository, IAccountRepository
    {
        public AccountRepository(ISettings settings)
            : base(settings)
        {
        }

        public async Task<Account> Get()
        {
            // Awaited, so a 401 reaches the caller as UnauthorizedAccessException, not wrapped
            // in an AggregateException.
            var response = await GetProfile();

            if (response.IsSuccessStatusCode)
            {
                var data = await response.Content.ReadAsStringAsync();

                // Deserialized with the default settings from App.Initialize, so enum fields given
                // as names are accepted.
                var result = JsonConvert.DeserializeObject<Account>(data);

                return result;
            }

            // Reached for any non-success status other than 401 and 417, which CheckResult has
            // already thrown for.
            throw new UnauthorizedAccessException(response.ReasonPhrase);
        }

        private Task<HttpResponseMessage> GetProfile()
        {
            return GetRequest("Account");
        }

        public async Task<bool> Update(string email, string oldPassword, string newPassword)
        {
            // The keys become the JSON property names, giving a flat object such as
            // {"Email":...,"OldPassword":...,"NewPassword":...}; null arguments are written as
            // null.
            var dataObj = new Dictionary<string, string>
			{
				{"Email", email},
                {"OldPassword", oldPassword},
                {"NewPassword", newPassword}
			};

            var json = JsonConvert.SerializeObject(dataObj);
            var result = await SendRequest("UpdateAccountsettings", HttpMethod.Post, json);

            if (result.IsSuccessStatusCode)
                return true;

            throw new UnauthorizedAccessException(result.ReasonPhrase);
        }

        public async Task<AuthenticationModel> Register(string email, string password, string name)
        {
            var dataObj = new Dictionary<string, string>
			{
				{"Email", email},
                {"Password", password},
                {"Name", name}
			};

            var json = JsonConvert.SerializeObject(dataObj);
            // Registration posts to the same "Account" path that Get reads, and on success the
            // response body is read as an AuthenticationModel.
            var result = await SendRequest("Account", HttpMethod.Post, json);

            if (result.IsSuccessStatusCode)
            {
                var resultJson = await result.Content.ReadAsStringAsync();
                var resultObj = JsonConvert.DeserializeObject<AuthenticationModel>(resultJson);

                return resultObj;
            }

            throw new UnauthorizedAccessException(result.ReasonPhrase);
        }
    }
}
