using System.Collections.Generic;

namespace Soltanix.Mobile.Core.Models
{
    /// <summary>
    /// Track-based edit request: elements are grouped into layered tracks instead of one list per
    /// kind.
    /// </summary>
    public class UpdateTrackCompositionApiModel : PersistentModel
    {
        public UpdateTrackCompositionApiModel()
        { }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the privacy.
        /// </summary>
        /// <value>The privacy.</value>
        public string Privacy { get; set; }

        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The template id.</value>
        public int TemplateId { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until set.
        /// </summary>
        public ICollection<TrackModel> Tracks { get; set; }

        /// <summary>
        /// Asks that sound be cut to the video's length.
        /// </summary>
        public bool ClipSoundToVideoLength { get; set; }
    }
}
