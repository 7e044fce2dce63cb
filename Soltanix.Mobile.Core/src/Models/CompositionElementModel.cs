/*
 * Places one content item on a composition's timeline with a layer, start time, volume, position,
 * size, rotation and scale. The copying constructor takes the metadata from a ContentItem and then
 * builds the stream URL from the copied fields. Members marked JsonIgnore are left out when
 * Json.NET serializes the element.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
    public class CompositionElementModel : PersistentModel, IContentItem, IContainsLinks
    {
        public CompositionElementModel()
        {
        }
        /// <summary>
        /// Fields are copied before Url is computed because GetStreamUrl reads ContentItemId,
        /// MediaType and FileExtension. For example, a 12.5 second video at startTime 3 gets
        /// StartTime 3, Duration 12.5, Volume 100 and Layer 0.
        /// </summary>
        public CompositionElementModel(ContentItem contentItem, double startTime = 0)
        {
            Author = contentItem.Author;
            ContentItemId = contentItem.Id;
            MediaType = contentItem.MediaType;
            Description = contentItem.Description;
            Title = contentItem.Title;
            FileExtension = contentItem.FileExtension;
            Layer = 0;
            StartTime = startTime;
            Duration = contentItem.Duration;
            CreationDate = contentItem.CreationDate;
            Volume = 100;
            // Url is computed once here, so changing ContentItemId or FileExtension later leaves
            // it stale.
            Url = this.GetStreamUrl();
            // The element starts at the source's largest frame size.
            Width = contentItem.MaxWidth;
            Height = contentItem.MaxHeight;
            Scale = 1.0f;
        }
        [JsonIgnore]
        public User Author { get; set; }

        /// <summary>
        /// GetStreamUrl uses this, not the element's own Id, as the leading id parameter.
        /// </summary>
        public int ContentItemId { get; set; }
        public int CompositionId { get; set; }
        public MediaType MediaType { get; set; }
        public int Layer { get; set; }
        [JsonIgnore]
        public string Url { get; set; }
        public double StartTime { get; set; }
        public double Duration { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string FileExtension { get; set; }
        public int Volume { get; set; }
        [JsonIgnore]
        public ICollection<LinkModel> Links { get; set; }
        public AspectRatio AspectRatio { get; set; }
        /// <summary>
        /// The parameterless constructor leaves Scale at 0, and this attribute matters only to
        /// serializers set to use default values.
        /// </summary>
        [DefaultValue(1)]
        public float Scale { get; set; }
        public int PosX { get; set; }
        public int PosY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool IsNewlyAdded { get; set; }
        public int Rotation { get; set; }
        public MediaPool MediaPool { get; set; }
        public string ExternalUrl { get; set; }
    }
}
