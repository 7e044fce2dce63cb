/*
 * Fetches the terms and privacy documents from the "StaticContent/{name}" endpoint, or asks the
 * server to mail them. Fetching passes the current resource language as a query parameter and
 * returns the deserialized HTML string. Unlike the other repositories' methods, these report
 * failure softly, never through an exception on a bad status.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

using Cirrious.CrossCore.Exceptions;

using Newtonsoft.Json;

using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.Data
{
    public class StaticContentRepository : AbstractRepository, IStaticContentRepository
    {
        public StaticContentRepository(
            ISettings settings) : base(settings)
        {
        }

        public async Task<string> GetTerms()
        {
            var html = await this.GetHtml("terms");

            return html;
        }

        public async Task<string> GetPrivacyStatement()
        {
            var html = await this.GetHtml("privacy");

            return html;
        }
        private async Task<string> GetHtml(string name)
        {
            // If the language were "en", GetTerms would request "StaticContent/terms?lang=en".
            var language = CoreResources.ResourceLanguage;

            var response = await this.GetRequest(string.Format("StaticContent/{0}?lang={1}", name, language));

            if (response.IsSuccessStatusCode)
            {
                var rawResponse = await response.Content.ReadAsStringAsync();

                // The body arrives as a JSON string literal, so it is read as one.
                var result = JsonConvert.DeserializeObject<string>(rawResponse);

                return result;
            }
            else
            {
                // A failed request returns an empty string, which callers cannot tell apart from
                // an empty document.
                return string.Empty;
            }
            
        }

        public async Task<bool> MailTermsOfService()
        {
            var result = await this.Mail("terms");

            return result;
        }

        public async Task<bool> MailPrivacyStatement()
        {
            var result = await this.Mail("privacy");

            return result;
        }

        private async Task<bool> Mail(string name)
        {
            // PUT is sent with an empty body and no language parameter, and the response body is
            // ignored.
            var response = await this.SendRequest(string.Format("StaticContent/{0}", name), HttpMethod.Put, string.Empty);

            return response.IsSuccessStatusCode;
        }
    }
}
