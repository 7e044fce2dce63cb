/*
 * Describes one browsable media item that can also be previewed. It exposes identity, display
 * text, duration, media type and pool, folder structure, free and HD flags, and an
 * add-to-composition command.
 */
using System.Windows.Input;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public interface IMediathekItem : IPreviewItem
    {
        string ExternalId { get; }
        string Title { get; }
        string ThumbUrl { get; }
        double Duration { get; }
        string DurationText { get; }
        /// <summary>
        /// Same signature as IPreviewItem.MediaType, so one implementing member satisfies both
        /// interfaces.
        /// </summary>
        Enumerations.MediaType MediaType { get; }
        Enumerations.MediaPool MediaPool { get; }
        bool IsFolder { get; }
        IMediathekItem ParentFolderItem { get; }
        bool IsFreeItem { get; }
        bool IsHd { get; }
        bool CanBeAddedToComposition { get; }
        ICommand AddToCompositionCommand { get; }
        bool CanDelete { get; }
        /// <summary>
        /// Settable floats, matching the image width and height parameters of the composer's
        /// AddElement.
        /// </summary>
        float ImageWidth { get; set; }
        float ImageHeight { get; set; }
    }
}
