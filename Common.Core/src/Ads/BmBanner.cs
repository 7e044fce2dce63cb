/*
 * Holds one banner as read from the ad server: its content, click and log URLs, and pixel size.
 */
namespace Common.Core.Ads
{
    public class BmBanner
    {
        public string Content { get; set; }

        public string ClickUrl { get; set; }

        public string LogUrl { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }
    }
}
