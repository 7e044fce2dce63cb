/*
 * Builds the streaming address for any IContentItem from the repository base URL, the API client
 * credentials in the settings, the media type and the file extension. The settings are resolved
 * from the Mvx container on first use and then reused. GetStreamUri wraps the same string in an
 * absolute Uri.
 */
using System;
using Soltanix.Mobile.Core.Services;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
    public static class ContentItemExtensions
    {
        private static ISettings _settings;
        /// <summary>
        /// The first access resolves ISettings and caches it in the static field, so later calls
        /// skip the container.
        /// </summary>
        private static ISettings Settings
        {
            get
            {
                return _settings ?? (_settings = Mvx.Resolve<ISettings>());
            }
        }

        public static string GetStreamUrl(this IContentItem target)
        {
            var id = target.Id;
            // For an element the leading id is its ContentItemId. For example, ContentItemId 42
            // and Id 7 give "id=42" first and "id=7" further on.
            if (target is CompositionElementModel)
            {
                var element = target as CompositionElementModel;
                if (element != null)
                {
                    id = element.ContentItemId;
                }
            }
            var fileExtension = target.FileExtension;
            // A missing extension is inferred from the media type. Any type not listed keeps the
            // blank value in the URL.
            if (string.IsNullOrWhiteSpace(fileExtension))
            {
                switch (target.MediaType)
                {
                    case MediaType.Video:
                    case MediaType.Composition:
                    case MediaType.AlphaChannel:
                        fileExtension = ".mp4";
                        break;
                    case MediaType.Music:
                    case MediaType.Speech:
                    case MediaType.Sound:
                        fileExtension = ".mp3";
                        break;
                }
            }
            return String.Format("{5}/File/?id={6}&clientId={0}&clientSecret={1}&mediaType={2}&id={3}&extension={4}", Settings.ApiClientId, Settings.ApiClientSecret, target.MediaType, target.Id, fileExtension, AbstractRepository.BaseUrl, id);
        }

        public static Uri GetStreamUri(this IContentItem target)
        {
            // This throws UriFormatException if BaseUrl does not yield an absolute address.
            return new Uri(GetStreamUrl(target), UriKind.Absolute);
        }
    }

}
