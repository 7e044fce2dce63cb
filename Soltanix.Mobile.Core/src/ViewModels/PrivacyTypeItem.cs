/*
 * Wraps a PrivacyType value for display. Both Caption and ToString return that value's text
 * localized from CoreResources, so controls that call ToString show the translated caption.
 */
using Common.Core.Utils;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class PrivacyTypeItem
    {
        public PrivacyTypeItem()
        {

        }
        public PrivacyType PrivacyType { get; set; }
        

        public string Caption
        {
            get { return PrivacyType.GetLocalizedText(typeof(CoreResources)); }
        }

        public override string ToString()
        {
            return Caption;
        }
    }
}
