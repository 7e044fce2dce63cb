/*
 * Groups the composition elements on one track with its Layer number.
 */
using System.Collections.Generic;
using Common.Core.Services;

namespace Soltanix.Mobile.Core.Models
{
    public class TrackModel : BaseModel
    {
        public TrackModel()
        { 
            // Starts empty so callers can add elements without a null check.
            Elements = new List<CompositionElementModel>();
        }
        public int Layer;

        public ICollection<CompositionElementModel> Elements
        {
            get;
            set;
        }
    }
}
