/*
 * App-wide settings contract: start count and rating state are writable, OAuth client id and
 * redirect URL are looked up per provider, and the app data folder resolves asynchronously.
 */
using System.Threading.Tasks;
using Common.Core.Enumerations;
using Common.Core.Services.OAuth;

namespace Common.Core.Services
{
    public interface ICoreSettings
    {
        int StartCount { get; set; }
        RatingState RatingState { get; set; }

        string GetOAuthClientId(OAuthProvider authenticationProvider);
        string GetOAuthRedirectUrl(OAuthProvider authenticationProvider);

        string BugsenseKey { get; }
        string AnalyticsCode { get; }

        string VersionInfo { get; }

        Task<string> GetAppDataFolder(string relativeName);
    }
}
