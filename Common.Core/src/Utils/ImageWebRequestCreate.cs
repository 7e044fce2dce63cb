/*
 * Lets image URLs use the schemes http-img and https-img, so that requests for them ask only for
 * image content.
 */
using System;
using System.Net;

namespace Common.Core.Utils
{
    public class ImageWebRequestCreate : IWebRequestCreate
    {
        public const string HttpPrefix = "http-img";
        public const string HttpsPrefix = "https-img";

        /// <summary>
        /// Registers one creator for both prefixes with WebRequest; this must run before any such
        /// URI is passed to WebRequest.Create.
        /// </summary>
        public static void Register()
        {
            var reqCreator = new ImageWebRequestCreate();
            WebRequest.RegisterPrefix(HttpPrefix, reqCreator);
            WebRequest.RegisterPrefix(HttpsPrefix, reqCreator);
        }

        public WebRequest Create(Uri uri)
        {
            var uriBuilder = new UriBuilder(uri);
            switch (uriBuilder.Scheme)
            {
                case HttpPrefix:
                    uriBuilder.Scheme = "http";
                    break;
                case HttpsPrefix:
                    uriBuilder.Scheme = "https";
                    break;
            }

            var request = (HttpWebRequest)WebRequest.Create(uriBuilder.Uri);
            request.Accept = "image/*";

			return request;
        }
    }
}
