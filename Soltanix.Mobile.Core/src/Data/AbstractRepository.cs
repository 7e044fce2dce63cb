/*
 * Base class for the API repositories. Every request builds a fresh HttpClient that carries the
 * client id and secret headers, the shared base address and, once signed in, the access token. The
 * get, delete, JSON send and multipart post helpers format the URL, send the request and pass the
 * response through CheckResult. CheckResult turns 401 and 417 into UnauthorizedAccessException and
 * returns any other status, success or not, for the caller to inspect.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Soltanix.Mobile.Core.Services;
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Data
{
    public abstract class AbstractRepository
        : IAbstractRepository
    {
        private readonly ISettings _settings;

        /// <summary>
        /// This is static and writable, so App.Initialize can replace it before the first client is
        /// built; relative URLs resolve against it, so it needs its trailing slash or the last path
        /// segment is dropped.
        /// </summary>
        public static string BaseUrl = "https://www.app.example/api/v2/";
        private readonly bool Verbose;
        public const int VideoUploadTimeoutMinutes = 10;

        protected AbstractRepository(ISettings settings)
        {
            _settings = settings;
            
            Trace = Mvx.Resolve<IMvxTrace>();
        }

        public ISettings Settings { get { return _settings; } }
        protected IMvxTrace Trace { get; private set; }

        private HttpClient GetClient()
        {
            // A new client per call means a token saved after sign-in is picked up by the next
            // request; the default timeout is 30 seconds.
            var client = new HttpClient { Timeout = new TimeSpan(0, 0, 30) };

            client.DefaultRequestHeaders.Add("clientId", _settings.ApiClientId);
            client.DefaultRequestHeaders.Add("clientSecret", _settings.ApiClientSecret);

            client.BaseAddress = new Uri(BaseUrl);

            if (!string.IsNullOrWhiteSpace(Settings.Token))
                client.DefaultRequestHeaders.Add("accessToken", Settings.Token);

            return client;
        }

        protected string BuildUrl(string relativeUrl, object[] urlParameters)
        {
            // Fills {0}-style placeholders from urlParameters; for example, "Item/{0}" with 5
            // gives "Item/5". A null array becomes empty, so a URL without placeholders passes
            // unchanged.
            return string.Format(relativeUrl, urlParameters ?? new object[0]);
        }

        protected async Task<HttpResponseMessage> GetRequest(string relativeUrl, params object[] urlParameters)
        {
            var client = GetClient();

            var url = BuildUrl(relativeUrl, urlParameters);

            var request = new HttpRequestMessage(HttpMethod.Get, url);

            var result = await client.SendAsync(request);

            var checkedResult = CheckResult(result);

            return checkedResult;
        }

        protected async Task<HttpResponseMessage> DeleteRequest(string relativeUrl, params object[] urlParameters)
        {
            var client = GetClient();

            var request = new HttpRequestMessage(HttpMethod.Delete, BuildUrl(relativeUrl, urlParameters));

            var result = await client.SendAsync(request);

            return CheckResult(result);
        }

        protected async Task<HttpResponseMessage> SendRequest(string relativeUrl, HttpMethod method, string data, params object[] urlParameters)
        {
            var client = GetClient();

            var request = new HttpRequestMessage(method, BuildUrl(relativeUrl, urlParameters));

            request.Content = new StringContent(data, Encoding.UTF8, "application/json");

            // If sending throws, the exception goes on to the caller, as for the other requests.
            HttpResponseMessage result = await client.SendAsync(request);

            return CheckResult(result);
        }

        protected async Task<HttpResponseMessage> PostMultiform(string relativeUrl, MultipartFormDataContent content, CancellationToken cancellationToken, params object[] urlParameters)
        {
            var client = GetClient();

            // The timeout is raised to ten minutes for uploads and must be set before the first
            // send, as HttpClient requires; the cancellation token lets the caller stop sooner.
            client.Timeout = new TimeSpan(0, VideoUploadTimeoutMinutes, 0);

            var result = await client.PostAsync(BuildUrl(relativeUrl, urlParameters), content, cancellationToken);

            return CheckResult(result);
        }

        protected HttpResponseMessage CheckResult(HttpResponseMessage result)
        {
            switch (result.StatusCode)
            {
                // 417 is treated the same as 401, so both surface as UnauthorizedAccessException
                // with the server's reason phrase.
                case HttpStatusCode.ExpectationFailed:
                    throw new UnauthorizedAccessException(result.ReasonPhrase);

                case HttpStatusCode.Unauthorized:
                    throw new UnauthorizedAccessException(result.ReasonPhrase);

                default:
                    return result;
            }
        }
    }
}
