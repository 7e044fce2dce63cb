/*
 * Declares the contract for editing a track composition. It covers loading, copying or creating a
 * composition, and adding, moving, resizing, muting and deleting its elements. It also covers
 * uploading a composition with share data and a list of video file paths. Most members take no
 * composition argument, next to CurrentComposition. One AddElement overload and UploadComposition
 * take a composition explicitly.
 */
using System.Threading.Tasks;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using System.Collections.Generic;

namespace Soltanix.Mobile.Core.Services
{
    public interface IComposerService
    {
        TrackCompositionViewModel CurrentComposition { get; }
        Task<TrackCompositionViewModel> Load(int id);
        void ClearTrack(TrackViewModel track);
        void ClearTrack(int trackIdx);
        Task<TrackCompositionViewModel> Copy(int id);
        Task<TrackCompositionViewModel> Create();
        /// <summary>
        /// Durations are doubles here, while the settings interface gives integer clip limits. The
        /// bool result lets a caller check a duration before AddElement, which also reports its
        /// outcome as a Task&lt;bool&gt;.
        /// </summary>
        bool CanAddElement(double duration);
        double MaxClipDuration();
        /// <summary>
        /// A layer of -1 and image sizes of 0 are the defaults when the caller passes none. The
        /// three overloads differ in whether the composition, media pool and audio muting are
        /// passed or come from an existing element view model.
        /// </summary>
        Task<bool> AddElement(ContentItem element, MediaPool mediaPool, int layer = -1, double startTime = 0, float imageWidth = 0f, float imageHeight = 0f);
        Task<bool> AddElement(TrackCompositionViewModel composition, ContentItem element, MediaPool mediaPool, int layer = -1, double startTime = 0, bool muteAudioTrackOfVideos = false, float imageWidth = 0f, float imageHeight = 0f);
        Task<bool> AddElement(CompositionElementViewModel compositionElementViewModel, int layer = -1);
        void TryMoveElementToPositionInTrack(CompositionElementViewModel element, double position, int trackIdx);
        /// <summary>
        /// The image center is set and read back as a pair of normalized floats.
        /// </summary>
        void SetImageCenter(CompositionElementViewModel image, float normalizedX, float normalizedY);
        void GetNormalizedImageCenter(CompositionElementViewModel image, out float normalizedX, out float normalizedY);
        void ScaleImage(CompositionElementViewModel image, float scale);
        void SetImageDuration(CompositionElementViewModel image, double duration);
        void SetElementVolume(CompositionElementViewModel element, int volume);
        void DeleteElement(CompositionElementViewModel element);
        void DeleteElement(ContentItem element);
        void DeleteElements(MediaType mediaType);
        bool CancelUploadMediaFiles();
        /// <summary>
        /// CancelUploadMediaFiles returns a bool rather than throwing, so callers can tell whether
        /// a cancel was made.
        /// </summary>
        Task<TrackCompositionViewModel> UploadComposition(TrackCompositionViewModel trackComposition, ShareModel shareModel, IList<string> videoFiles, bool muteAudioTracksOfVideos = false);
        /// <summary>
        /// Rendering width and height are read-only floats. The video filter next to them can be
        /// set by callers.
        /// </summary>
        float BackendRenderingWidth { get; }
        float BackendRenderingHeight { get; }
        VideoFilterType VideoFilterEffect { get; set; }
    }
}
