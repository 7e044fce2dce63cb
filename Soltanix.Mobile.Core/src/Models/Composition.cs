/*
 * Composition is a content item whose constructor fixes MediaType to Composition and the extension
 * to ".mp4", so stream URLs built from it always point at an mp4 file. The other members hold
 * counts, privacy settings, flags relative to the current user, and related users, comments and
 * links.
 */
using System.Collections.Generic;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
    public class Composition : ContentItem, IContainsLinks
    {
        public Composition()
        {
            MediaType = MediaType.Composition;
            // Because this is set here, GetStreamUrl never needs its MediaType fallback for
            // compositions unless a caller clears the extension.
            FileExtension = ".mp4";
        }
        public User User { get; set; }
        public string LanguageCode { get; set; }
        public int ViewCount { get; set; }
        public int LikeCount { get; set; }
        public int CommentCount { get; set; }
        /// <summary>
        /// represents the amount of suggestions this composition has.
        /// </summary>
        public long SuggestionCount { get; set; }
        public bool SuggestedByMe { get; set; }
        public PrivacyType Privacy { get; set; }
        public bool IsMyComposition { get; set; }
        public PrivacyType EditPrivacy { get; set; }
        public string AspectRatio { get; set; }
        /// <summary>
        /// Likes and Comments start as null; nothing here creates the lists.
        /// </summary>
        public IList<User> Likes { get; set; }
        public IList<Comment> Comments { get; set; }
        public string CompositionStatus { get; set; }
        /// <summary>
        /// indicates if the composition will be shown in portfolio galery
        /// </summary>
        public bool AppearInGallery { get; set; }
        public bool LikedByMe { get; set; }
        /// <summary>
        /// Virtual, so subclasses may override how the type is stored or reported.
        /// </summary>
        public virtual string CompositionType { get; set; }
        public ICollection<LinkModel> Links { get; set; }
        public int PictureCount { get; set; }
        public int TemplateId { get; set; }
    }
}
