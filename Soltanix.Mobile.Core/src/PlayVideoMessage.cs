/*
 * Messenger message that carries a video URL, and a title that defaults to null, to subscribers of
 * the MvvmCross messenger.
 */
using Cirrious.MvvmCross.Plugins.Messenger;

namespace Soltanix.Mobile.Core
{
    public class PlayVideoMessage : MvxMessage
    {
        public PlayVideoMessage(object sender, string videoUrl, string videoTitle = null)
            : base(sender)
        {
            VideoUrl = videoUrl;
            VideoTitle = videoTitle;
        }

        public string VideoUrl { get; set; }
        public string VideoTitle { get; set; }
    }
}
