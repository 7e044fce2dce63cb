/*
 * Asynchronous OAuth login per provider, and disconnect using a token, returning a bool.
 */
using System.Threading.Tasks;

namespace Common.Core.Services.OAuth
{
    public interface IOAuthLogin
    {
        Task<OAuthLoginModel> Login(OAuthProvider authenticationProvider);

        Task<bool> Disconnect(OAuthProvider authenticationProvider, string token);
    }
}
