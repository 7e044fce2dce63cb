/*
 * OAuth providers numbered from 1, so default zero matches no member.
 */
namespace Common.Core.Services.OAuth
{
    public enum OAuthProvider
    {
        Facebook = 1,
        Microsoft = 2,
        Google = 3,
        Flickr = 4,
        Vimeo = 5,
        Instagram = 6,
        Dropbox = 7,
        LinkedIn = 8,
        Twitter = 9
    }
}
