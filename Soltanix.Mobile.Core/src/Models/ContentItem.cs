/*
 * ContentItem is the shared media record: its type, file extension, metadata, flags, maximum frame
 * size and links. GetStreamUrl reads its Id, MediaType and FileExtension, and
 * CompositionElementModel copies most of these fields.
 */
using System.Collections.Generic;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
    public class ContentItem : PersistentModel, IContainsLinks, IContentItem
    {
        public ContentItem()
        {
        }
        public MediaType MediaType { get; set; }
        public string FileExtension { get; set; }
        public string Description { get; set; }
        public string Title { get; set; }
        public string State { get; set; }
        public User Author { get; set; }
        public double Duration { get; set; }
        public bool IsPrivate { get; set; }
        public bool IsConverted { get; set; }
        public bool IsUserContent { get; set; }
        public bool IsFreeItem { get; set; }
        public AspectRatio AspectRatio { get; set; }
        /// <summary>
        /// CompositionElementModel copies MaxWidth and MaxHeight into its Width and Height.
        /// </summary>
        public int MaxHeight { get; set; }
        public int MaxWidth { get; set; }
        public ICollection<LinkModel> Links { get; set; }
    }
}
