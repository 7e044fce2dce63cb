/*
 * Supplies localized strings to MvvmCross from a .resx ResourceManager, in the culture held by
 * CurrentLanguage.
 */
using System.Resources;
using System.Globalization;
using Cirrious.MvvmCross.Localization;

namespace Common.Core.Resources
{
    public class ResxTextProvider : IMvxTextProvider
    {
        private readonly ResourceManager _resourceManager;

        public ResxTextProvider(ResourceManager resourceManager)
        {
            _resourceManager = resourceManager;
            // CurrentLanguage starts as the UI culture at construction and can be replaced later;
            // every lookup reads it at call time.
            CurrentLanguage = CultureInfo.CurrentUICulture;
        }

        public CultureInfo CurrentLanguage { get; set; }

        /// <summary>
        /// Builds a dotted key, skipping empty parts: ("Main", "Home", "Title") looks up
        /// "Main.Home.Title", and an empty namespace gives "Home.Title".
        /// </summary>
        public string GetText(string namespaceKey, string typeKey, string name)
        {
            var aggregateName = name;

            if (!string.IsNullOrEmpty(typeKey))
            {
                aggregateName = string.Format("{0}.{1}", typeKey, aggregateName);
            }

            if (!string.IsNullOrEmpty(namespaceKey))
            {
                aggregateName = string.Format("{0}.{1}", namespaceKey, aggregateName);
            }

            return _resourceManager.GetString(aggregateName, CurrentLanguage);
        }

        public string GetText(string namespaceKey, string typeKey, string name, params object[] formatArgs)
        {
            var text = GetText(namespaceKey, typeKey, name);

            // A missing or empty string is returned unformatted, so format arguments are only
            // applied to text that exists.
            if (string.IsNullOrEmpty(text))
                return text;

            return string.Format(text, formatArgs);
        }
    }
}
