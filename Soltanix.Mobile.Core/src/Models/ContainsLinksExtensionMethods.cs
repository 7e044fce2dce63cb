/*
 * Finds a link by its rel value on any IContainsLinks target and returns its href. The result is
 * an empty string when there are no links or no match.
 */
using System.Linq;

namespace Soltanix.Mobile.Core.Models
{
    public static class ContainsLinksExtensionMethods
    {
        public static string GetHref(this IContainsLinks target, string relative, bool asImage = false)
        {
            if (target.Links == null)
            {
                return string.Empty;
            }

            // Matching ignores case and uses the current culture, and the first matching link
            // wins.
            var linkModel = target
                .Links
                .FirstOrDefault(x => x.Rel.Equals(relative, System.StringComparison.CurrentCultureIgnoreCase));

            var result = linkModel != null ? linkModel.Href : string.Empty;

            if (!string.IsNullOrWhiteSpace(result) && asImage)
            {
                return result
                    .Replace("http:", "http-img:")
                    .Replace("https:", "https-img:");
            }

            return result;
        }
    }
}
