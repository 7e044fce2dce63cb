/*
 * Holds one link as an href and its relation name.
 */
namespace Soltanix.Mobile.Core.Models
{
    public class LinkModel
    {
        public LinkModel()
        {
        }
        public string Href { get; set; }
        public string Rel { get; set; }
    }
}
