/*
 * Plain data holder for one intro slide's header, body text and image string.
 */
namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class SliderItemViewModel
    {
        public string Header { get; set; }

        public string Text { get; set; }

        public string Image { get; set; }
    }
}
