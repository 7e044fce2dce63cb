/*
 * Declares one call that downloads a video from a URL and shares it with a title and message.
 */
namespace Soltanix.Mobile.Core.Services
{
    public interface IShareVideoService {
        void DownloadAndShareVideo(string title, string message, string url);
    }
}
