/*
 * A selectable media type with a caption; only Enabled raises a change notice, through
 * SetProperty, while MediaType and Caption are plain settable values.
 */
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class MediaTypeSelectorViewModel : BaseViewModel
    {
        private bool _enabled;

        public MediaType MediaType { get; set; }
        public string Caption { get; set; }

        public bool Enabled
        {
            get { return _enabled; }
            set { this.SetProperty(ref _enabled, value); }
        }
    }
}
