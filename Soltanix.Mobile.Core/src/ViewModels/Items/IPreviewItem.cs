/*
 * Describes an item the sound preview service plays: its media URL and type, plus settable playing
 * and buffering flags.
 */
namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public interface IPreviewItem 
    {
        bool IsPlaying { get; set; }
        bool IsBuffering { get; set; }
        string MediaUrl { get; }
        Enumerations.MediaType MediaType { get; }
    }
}
