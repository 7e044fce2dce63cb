/*
 * Looks up a localized name for an enum value and falls back to its plain name.
 */
using System;
using System.Resources;
using Common.Core.Resources;


namespace Common.Core.Utils
{
    public static class EnumExtensions 
    {
        public static string GetLocalizedText(this Enum enumValue, Type resourceType = null)
        {
            var resourceManager = new ResourceManager(resourceType ?? typeof(CommonResources));
            // The key is the enum type name and value joined by an underscore, for example
            // Color_Red; a missing or blank entry returns "Red".
            var result = resourceManager.GetString(string.Format("{0}_{1}", enumValue.GetType().Name, enumValue));
            if (!string.IsNullOrWhiteSpace(result))
                return result;

            return enumValue.ToString();
        }
    }
}
