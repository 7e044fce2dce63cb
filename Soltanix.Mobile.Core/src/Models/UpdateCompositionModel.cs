namespace Soltanix.Mobile.Core.Models
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Soltanix.Mobile.Core.Enumerations;

    /// <summary>
    /// Edit state of a clip with one element list per media kind.
    /// </summary>
    public class UpdateCompositionModel : PersistentModel
    {
        /// <summary>
        /// All five lists start empty so callers can add without null checks; setters can still
        /// replace them with null.
        /// </summary>
        public UpdateCompositionModel()
        {
            VideoCompositionItems = new Collection<CompositionElementModel>();
            SoundCompositionItems = new Collection<CompositionElementModel>();
            MusicCompositionItems = new Collection<CompositionElementModel>();
            PictureCompositionItems = new Collection<CompositionElementModel>();
            SpeechCompositionItems = new Collection<CompositionElementModel>();
        }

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
        public PrivacyType Privacy { get; set; }

        /// <summary>
        /// Held beside Privacy as a separate value; nothing here keeps the two in step.
        /// </summary>
        public PrivacyType EditPrivacy { get; set; }

        /// <summary>
        /// Gets or sets the template id.
        /// </summary>
        /// <value>The template id.</value>
        public int TemplateId { get; set; }

        /// <summary>
        /// Gets the composition elements from primary queque.
        /// </summary>
        /// <value>The composition elements of primary queque.</value>
        public ICollection<CompositionElementModel> VideoCompositionItems { get; set; }

        /// <summary>
        /// Gets the sound composition items.
        /// </summary>
        /// <value>The sound composition items.</value>
        public ICollection<CompositionElementModel> SoundCompositionItems { get; set; }

        /// <summary>
        /// Gets the music composition items.
        /// </summary>
        /// <value>The music composition items.</value>
        public ICollection<CompositionElementModel> MusicCompositionItems { get; set; }

        /// <summary>
        /// Gets the picture composition items.
        /// </summary>
        /// <value>The picture composition items.</value>
        public ICollection<CompositionElementModel> PictureCompositionItems { get; set; }

        /// <summary>
        /// Speech elements are kept apart from sound and music.
        /// </summary>
        public ICollection<CompositionElementModel> SpeechCompositionItems { get; set; }
    }
}
