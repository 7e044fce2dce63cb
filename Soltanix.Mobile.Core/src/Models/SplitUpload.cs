/*
 * Describes a file uploaded in several parts: a token, titles, file names, media and filter type,
 * and how many parts are expected.
 */
namespace Soltanix.Mobile.Core.Models
{
    public class SplitUpload
    {
        public SplitUpload()
        {
        }

        public string Token { get; set; }
        public string MediaTitle { get; set; }
        public Enumerations.MediaType MediaType { get; set; }
        public string Filename { get; set; }
        public string OriginalFilename { get; set; }
        public Enumerations.VideoFilterType VideoFilterType { get; set; }
        public int NumberOfParts { get; set; }
    }
}
