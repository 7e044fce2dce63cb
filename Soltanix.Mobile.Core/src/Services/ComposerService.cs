using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using Common.Core.Messenger;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.Services
{
    /// <summary>
    /// Holds the composition being edited and builds, edits and uploads it. Every composition has
    /// NumberOfTracks tracks, and a track's index in Tracks equals its Layer, which is what
    /// Tracks[element.Layer] relies on.
    /// </summary>
    public class ComposerService : IComposerService
    {
        #region Variables

        private readonly ICompositionRepository _compositionRepository;
        private readonly IShareRepository _shareRepository;
        private readonly IUploadRepository _uploadRepository;
		private readonly IMediathekRepository _mediathekRepository;
		private readonly IMvxTrace _trace;
		private readonly ISettings _settings;
		private readonly IMvxMessenger _messenger;
		private readonly IAccountService _accountService;

		/// <summary>
		/// Stores the CancellationTokenSources for media file uploads. Gets cancelled with CancelUploadMediaFiles.
		/// These CancellationTokenSources are used by UploadVideoFile.
		/// </summary>
		private List<CancellationTokenSource> _cancellationTokenSources;
        private readonly int NumberOfTracks = 5;
		private readonly bool Verbose;

		#endregion

		public ComposerService(ICompositionRepository compositionRepository)
        {
			_compositionRepository = compositionRepository;
			_settings = Mvx.Resolve<ISettings> ();
			_uploadRepository = Mvx.Resolve<IUploadRepository>();
			_shareRepository = Mvx.Resolve<IShareRepository>();
			_mediathekRepository = Mvx.Resolve<IMediathekRepository>();
			_trace = Mvx.Resolve<IMvxTrace>();
			_messenger = Mvx.Resolve<IMvxMessenger>();
			_accountService = Mvx.Resolve<IAccountService>();
        }

        #region Properties

        #region CurrentComposition

        public TrackCompositionViewModel CurrentComposition { get; private set; }

        #endregion

        #region CancellationTokenSources

		/// <summary>
		/// Stores the CancellationTokenSources for media file uploads. Gets cancelled with CancelUploadMediaFiles.
		/// </summary>
        public List<CancellationTokenSource> CancellationTokenSources
        {
            get 
            { 
                // The list is created lazily on first access, so callers never see null.
                return this._cancellationTokenSources ?? (this._cancellationTokenSources = new List<CancellationTokenSource>()); 
            }
        }

        #endregion

        #region VideoFilterEffect

        public VideoFilterType VideoFilterEffect { get; set; }

        #endregion
        #endregion
		#region Methods

        #region Load

        /// <summary>
        /// An id of 0 means a new, empty composition.
        /// </summary>
        public async Task<TrackCompositionViewModel> Load(int id)
        {
			if (id == 0)
			{
				await Create ();
			}
			else
			{
				var trackComposition = await _compositionRepository.GetTrackComposition(id).ConfigureAwait(false);
				CurrentComposition = new TrackCompositionViewModel(trackComposition, this);
			}
            return CurrentComposition;
        }

        #endregion

        #region Copy

        public async Task<TrackCompositionViewModel> Copy(int id)
        {
			if (id == 0)
			{
				await Create ();
				return CurrentComposition;
			}

            var composition = await _compositionRepository.GetTrackComposition(id).ConfigureAwait(false);

            // If the current composition belongs to a template it has to remember this scene template id
            if (composition.IsTemplate)
            {
                // A copy made from a template remembers where it came from and is itself no longer
                // a template.
                composition.TemplateId = composition.Id;
                composition.IsTemplate = false;
            }

            // Ids are reset to 0 so that saving the copy creates new records instead of
            // overwriting the source.
            composition.Id = 0;
            composition.Privacy = PrivacyType.Follower;
            foreach (var element in composition.Tracks.SelectMany(t => t.Elements))
            {
                element.Id = 0; 
                element.CompositionId = 0;
            }

            CurrentComposition = new TrackCompositionViewModel(composition, this);
            return CurrentComposition;
        }
        #endregion

        #region Create

        public async Task<TrackCompositionViewModel> Create()
        {
			var trackComposition = new TrackCompositionViewModel(new TrackCompositionModel(), this);
			// One track is created per layer, 0 to NumberOfTracks - 1.
			for (int trackIndex = 0; trackIndex < NumberOfTracks; trackIndex++)
            {
                trackComposition.Tracks.Add(
                    new TrackViewModel(
						new TrackModel {Layer = trackIndex}, 
						this));
            }

            CurrentComposition = trackComposition;
            return trackComposition;
        }

        #endregion

		public bool CanAddElement(double duration)
		{
			// This is false when no composition is loaded, as well as when no free stretch is long
			// enough.
			return CurrentComposition != null && CurrentComposition.LongestContinuousFreeDuration >= duration;
		}

		public double MaxClipDuration()
		{
			return _settings.MaxClipDuration (AccountService.PremiumEnabled);
		}

		#region AddElement

		public async Task<bool> AddElement(TrackCompositionViewModel composition, 
			ContentItem element, MediaPool mediaPool, int layer = -1, double startTime = 0, 
			bool muteAudioTrackOfVideos = false, float imageWidth = 0, float imageHeight = 0)
		{
			if (composition == null)
				throw new InvalidOperationException ();

			var compositionElementModel = new CompositionElementModel (element, startTime);
			compositionElementModel.MediaPool = mediaPool;
			// Only video elements are muted. Other media keep their default volume.
			if (muteAudioTrackOfVideos && (element.MediaType == MediaType.Video)) compositionElementModel.Volume = 0;
			var compositionElementViewModel = new CompositionElementViewModel (compositionElementModel);
			compositionElementViewModel.ImageWidth = imageWidth;
			compositionElementViewModel.ImageHeight = imageHeight;

			bool result = await AddElement (composition, compositionElementViewModel, layer);
			return result;
		}

		public async Task<bool> AddElement(ContentItem element, 
			MediaPool mediaPool, int layer = -1, double startTime = 0, float imageWidth = 0, float imageHeight = 0)
		{
			// When no composition exists yet, an empty one is created first.
			if (null == CurrentComposition) CurrentComposition = await Create ();

			bool result = await AddElement (CurrentComposition, element, mediaPool, layer, startTime, false, imageWidth, imageHeight);
			return result;
		}

		public async Task<bool> AddElement(CompositionElementViewModel compositionElementViewModel, int layer = -1)
        {
			if (null == CurrentComposition) CurrentComposition = await Create ();

			bool result = await AddElement (CurrentComposition, compositionElementViewModel, layer);
			return result;
        }

		private Task<bool> AddElement(TrackCompositionViewModel composition, CompositionElementViewModel compositionElementViewModel, int layer = -1)
	    {
			if (Verbose)
			{
				_trace.Trace(MvxTraceLevel.Diagnostic, GetType().Name, "AddElement(TrackCompositionViewModel {0}, CompositionElementViewModel {1} {2}, layer {3})", 
					composition.GetHashCode (), compositionElementViewModel.GetHashCode(), compositionElementViewModel.Title, layer);
			}
			
			// Pictures are reset to full height and centred before they are placed.
			if (compositionElementViewModel.MediaType == MediaType.Picture) {
				InitImageScaleAndPosition (compositionElementViewModel);
			}

			if (layer == -1)
			{
				int insertionTrackIdx;
				double insertionStartTime;
				// A layer of -1 means automatic placement. An explicit layer adds the element
				// without checking for overlap or length.
				if (!SearchPositionForNewElement (compositionElementViewModel, out insertionTrackIdx, out insertionStartTime))
					throw new InvalidOperationException ("Could not add Item to Track. It might be too long or there are no free tracks.");

				compositionElementViewModel.StartTime = insertionStartTime;
				compositionElementViewModel.Layer = insertionTrackIdx;
				composition.Tracks[insertionTrackIdx].Elements.Add(compositionElementViewModel);
			}
			else
			{
				composition.Tracks[layer].Elements.Add(compositionElementViewModel);
			}
			return Task.FromResult (true);
        }

        #endregion

        #region ClearTrack

        /// <summary>
        ///  Deletes the composition elements of the track with the given index
        /// </summary>
        /// <param name="trackIdx"></param>
		public void ClearTrack(int trackIdx)
        {
			CurrentComposition.Tracks[trackIdx].Elements.Clear();
        }

		/// <summary>
		///  Deletes the composition elements of a defined track
		/// </summary>
		/// <param name="track"></param>
		public void ClearTrack(TrackViewModel track)
		{
			track.Elements.Clear();
		}

        #endregion

        #region GetMediaUrl

        public string GetMediaUrl(ContentItem element)
        {
            return element.GetStreamUrl();
        }

        #endregion

        #region MoveElement

        public void TryMoveElementToPositionInTrack(CompositionElementViewModel element, double position, int trackIdx)
        {
            // Negative positions are moved to the start of the timeline.
            position = Math.Max(position, 0);
            
            double insertionStartTime;
            var success = GetInsertionTimeInTrack(trackIdx, position, element, out insertionStartTime);
            if (success)
            {
                element.StartTime = insertionStartTime;
				// The element is removed using its old Layer before Layer changes, otherwise it
				// would stay in the old track. Nothing is moved when no slot is found.
				CurrentComposition.Tracks[element.Layer].Elements.Remove(element);
				element.Layer = trackIdx;
				CurrentComposition.Tracks[element.Layer].Elements.Add(element);
            }
        }

        #endregion

		#region Image
		/// <summary>
		///  Sets the Center of an image to the projeced position of a normalized coordinate.  The image's center value will automatically clamped inside its layer.
		/// </summary>
		/// <param name="image">The given image</param>
		/// <param name="normalizedX">The normalized X-coordinate inside its layer.</param>
		/// <param name="normalizedY">The normalized Y-coordinate inside its layer.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public void SetImageCenter(CompositionElementViewModel image, float normalizedX, float normalizedY)
		{
			if (image.MediaType != MediaType.Picture || (0 >= image.ImageWidth) || (0 >= image.ImageHeight))
				throw new ArgumentException ();

			// Scale is relative to the layer height, so the image's pixel size is converted into
			// render units. For example, an image 1920x1080 at Scale 1 gives 1 * 360 / 1080 =
			// 0.333, so its scaled half width is 320 and its half height is 180.
			float scale = image.Scale * (BackendRenderingHeight / image.ImageHeight);
			float scaledHalfWidth = (image.ImageWidth * 0.5f) * scale;
			float scaledHalfHeight = (image.ImageHeight * 0.5f) * scale;

			// PosX/PosY hold the top-left corner, so the half size is subtracted from the centre.
			// With the image above, a centre of 0.5 gives x = 320 - 320 = 0 and y = 180 - 180 = 0.
			float x = (normalizedX * BackendRenderingWidth) - scaledHalfWidth;
			float y = (normalizedY * BackendRenderingHeight) - scaledHalfHeight;

			// min clamp
			x = Math.Max(-scaledHalfWidth, x);
			// The clamps keep the centre, not the whole image, inside the render area, so up to
			// half of the image may lie outside it.
			y = Math.Max(-scaledHalfHeight, y);

			// max clamp
			x = Math.Min (x, BackendRenderingWidth - scaledHalfWidth);
			y = Math.Min (y, BackendRenderingHeight - scaledHalfHeight);

			image.PosX = (int) Math.Round (x);
			image.PosY = (int) Math.Round (y);

			if (Verbose)
			{
				_trace.Trace(MvxTraceLevel.Diagnostic, GetType().Name,
					"SetImageCenter - npos({0},{1}) image.size({2},{3}) pos({4},{5}) image.pos({6},{7}) scaledhalf({8},{9})", normalizedX, normalizedY, 
					image.ImageWidth, image.ImageHeight, x, y, image.PosX, image.PosY, scaledHalfWidth, scaledHalfHeight);
			}
		}

		/// <summary>
		///  Gets the normalized center of an image
		/// </summary>
		/// <param name="image">The given image</param>
		/// <param name="normalizedX">The normalized X-coordinate of the image's center inside its layer. Coordinates range from 0.0 to 1.0.</param>
		/// <param name="normalizedY">The normalized Y-coordinate of the image's center inside its layer. Coordinates range from 0.0 to 1.0.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public void GetNormalizedImageCenter(CompositionElementViewModel image, out float normalizedX, out float normalizedY)
		{
			if (image.MediaType != MediaType.Picture || (0 >= image.ImageWidth) || (0 >= image.ImageHeight))
				throw new ArgumentException ();

			float scale = image.Scale * (BackendRenderingHeight / image.ImageHeight);

			// This is the inverse of SetImageCenter. With PosX 0, width 1920 and scale 0.333, it
			// gives (0 + 320) / 640 = 0.5.
			normalizedX = (image.PosX + image.ImageWidth * scale * 0.5f) / BackendRenderingWidth;
			normalizedY = (image.PosY + image.ImageHeight * scale * 0.5f) / BackendRenderingHeight;

			if (Verbose)
			{
				_trace.Trace(MvxTraceLevel.Diagnostic, GetType().Name,
					"GetNormalizedImageCenter - image.size({0},{1}) image.pos({2},{3}) npos({4},{5})", image.ImageWidth, image.ImageHeight, 
					image.PosX, image.PosY, normalizedX, normalizedY);
			}
		}

		/// <summary>
		/// Initializes the scale and position of an image.
		/// In case of a picture is picture, image scales and layer scales are the same.
		/// So an image fills the whole screen and is in the center.
		/// </summary>
		/// <param name="image">The given image.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public void InitImageScaleAndPosition(CompositionElementViewModel image)
		{
			if (image.MediaType != MediaType.Picture)
				throw new ArgumentException ();

			image.Scale = 1f;
			SetImageCenter (image, 0.5f, 0.5f);
		}

		/// <summary>
		/// Scales an image in such way that the image's height is scaled to the height of its layer.
		/// </summary>
		/// <param name="image">The given image.</param>
		/// <param name="heightNormalizedScale">The new normalized Scale which the image should have after the scaling. 1f scales the image to the height of its layer.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public void ScaleImage(CompositionElementViewModel image, float heightNormalizedScale)
		{
			if (image.MediaType != MediaType.Picture)
				throw new ArgumentException ();

			float normalizedX;
			float normalizedY;
			// The centre is read with the old scale and reapplied with the new one, so scaling
			// keeps the image centred on the same point.
			GetNormalizedImageCenter (image, out normalizedX, out normalizedY);
			image.Scale = heightNormalizedScale;
			SetImageCenter (image, normalizedX, normalizedY);

			// Only Scale is reset here. PosX/PosY keep the values just computed from the rejected
			// scale.
			if ((Single.IsInfinity(image.Scale)) || (0.01 >= image.Scale))
			{
				_trace.Trace (MvxTraceLevel.Warning, GetType ().Name, "ScaleImage - invalid scale {0}", image.Scale);
				image.Scale = 1f;
			}
			if (Verbose)
			{
				_trace.Trace(MvxTraceLevel.Diagnostic, GetType().Name, "ScaleImage - nscale({0}) image.size({1},{2}) image.scale({3})", 
					heightNormalizedScale, image.ImageWidth, image.ImageHeight, image.Scale);
			}
		}

		/// <summary>
		/// Set the duration an image should be shown with.
		/// All image durations have to be equal.
		/// </summary>
		/// <param name="image">The given image.</param>
		/// <param name="duration">The duration in seconds the image should be shown</param>
		/// <exception cref="System.ArgumentException"></exception>
		/// <exception cref="System.InvalidOperationException"></exception>
		public void SetImageDuration(CompositionElementViewModel image, double duration)
		{
			// determine the max allowed duration

			// retrieve sorted list of elements
			var elements = (CurrentComposition.Tracks [image.Layer].Elements
				.ToList ()).OrderBy( e => e.StartTime ).ToList();
			// Adding 1 gives the index of the next element by start time. An image that is not in
			// its layer yields -1 + 1 = 0 and throws.
			int index = elements.IndexOf (image)+1;
			if (0 >= index)
				throw new InvalidOperationException ();

			double maxDuration;
			if (index < elements.Count())
			{
				// The duration may grow only up to the next element's start. For example, if the
				// image starts at 4 and the next element at 9, at most 5 seconds are allowed.
				maxDuration = elements[index].StartTime - image.StartTime;
			}
			else
			{
				maxDuration = _settings.MaxClipDuration (AccountService.PremiumEnabled) - image.StartTime;
			}
			duration = Math.Max (1, duration);
			// The lower bound of 1 is applied first, so a gap shorter than 1 second still limits
			// the result to that gap.
			duration = Math.Min (duration, maxDuration);
			image.Duration = duration;
		}

		#endregion

		/// <summary>
		/// Set the volume of an audio/video element
		/// </summary>
		/// <param name="element">The given element.</param>
		/// <param name="volume">The volume value.</param>
		/// <exception cref="System.ArgumentException"></exception>
		public void SetElementVolume(CompositionElementViewModel element, int volume)
		{
			if (element.MediaType == MediaType.Picture)
				throw new ArgumentException ();

			element.Volume = volume;
		}

		#region DeleteElement

		/// <summary>
		/// Deletes a composition element
		/// </summary>
		/// <param name="element"></param>
		public void DeleteElement(CompositionElementViewModel element)
        {
            foreach (var track in CurrentComposition.Tracks)
            {
                track.Elements.Remove(element);
            }
        }

        /// <summary>
        /// Deletes all elements which uses an specific ContentItem
        /// </summary>
        /// <param name="element"></param>
        public void DeleteElement(ContentItem element)
        {
            foreach (var track in CurrentComposition.Tracks)
            {
				// Matches are copied with ToList so the collection is not changed while it is
				// being enumerated.
				var matches = track.Elements.Where(e => e.ContentItemId == element.Id).ToList();
                foreach (var match in matches) track.Elements.Remove(match);
            }
        }

		/// <summary>
		/// Deletes all elements in the composition which contains content items with the given MediaType
		/// </summary>
		/// <param name="mediaType">The MediaType which should be deleted inside the composition</param>
		public void DeleteElements(MediaType mediaType)
		{
			foreach (var track in CurrentComposition.Tracks)
			{
				var matches = track.Elements.Where(e => e.MediaType == mediaType).ToList();
				foreach (var match in matches) track.Elements.Remove(match);
			}
		}

        #endregion

        /// <summary>
        /// The first empty track is preferred. If one exists but the element does not fit there,
        /// the occupied tracks are not tried and the search fails.
        /// </summary>
        private bool SearchPositionForNewElement(CompositionElementViewModel element, out int insertionTrackIdx, out double insertionStartTime) 
        {
            int trackIdx;
            var foundEmptyTrack = GetEmptyTrack(out trackIdx);

            if (foundEmptyTrack)
            {
                var foundInsertionTime = GetInsertionTimeInTrack(trackIdx, element.StartTime, element, out insertionStartTime);
                if (foundInsertionTime)
                {
                    insertionTrackIdx = trackIdx;
                    return true;
                }
            }
            else
            {
                for(var i = 0; i < NumberOfTracks; ++i)
                {
                    var foundInsertionTime = GetInsertionTimeInTrack(i, element.StartTime, element, out insertionStartTime);
                    if (foundInsertionTime)
                    {
                        insertionTrackIdx = i;
                        return true;
                    }
                }
            }
            insertionStartTime = 0;
            insertionTrackIdx = -1;
            return false;
        }

        private bool GetEmptyTrack(out int trackIdx) {
            for (var i = 0; i < NumberOfTracks; ++i)
            {
				if (!CurrentComposition.Tracks[i].Elements.Any())
                {
                    trackIdx = i;
                    return true;
                }
            }
            trackIdx = -1;
            return false;
        }

		private bool GetInsertionTimeInTrack(int trackIdx, double preferredStartTime, CompositionElementViewModel element, out double insertionStartTime)
        {
            // -1 is only the out value for the failure path.
            insertionStartTime = -1;
            preferredStartTime = Math.Max(preferredStartTime, 0);

			List<CompositionElementViewModel> otherElements = CurrentComposition.Tracks [trackIdx].Elements.ToList();
			// The element itself is excluded, so moving an element within its own track does not
			// collide with its current position.
			otherElements.Remove(element);

            var preferredEndtime = preferredStartTime + element.Duration;

            if (!(otherElements.Any()))
            {
                // On an empty track the preferred start is kept if the clip still ends within
                // MaxClipDuration. Otherwise the element falls back to 0 if it fits at all.
                if (_settings.MaxClipDuration (AccountService.PremiumEnabled) >= preferredEndtime)
                {
                    insertionStartTime = preferredStartTime;
                    return true;
                }
                else if (_settings.MaxClipDuration (AccountService.PremiumEnabled) >= element.Duration)
                {
                    insertionStartTime = 0;
                    return true;
                }
                else
                {
                    return false;
                }
            }
        
			otherElements = otherElements.OrderBy(e => e.StartTime).ToList();

			// Gap i runs from the end of element i-1 (0 for the first gap) to the start of element
			// i (MaxClipDuration after the last one). For example, elements at 0-5 and 8-12 with a
			// maximum of 30 give the gaps 0-0, 5-8 and 12-30.
			for (var i = 0; i <= otherElements.Count(); ++i)
            {
				var currentEndTime = (i == 0) ? 0 : otherElements[i - 1].StartTime + otherElements[i-1].Duration;
				var nextStartTime = (i == otherElements.Count()) ? _settings.MaxClipDuration (AccountService.PremiumEnabled) : otherElements[i].StartTime;

                if ((currentEndTime <= preferredStartTime) && (preferredEndtime <= nextStartTime))
                {
                    insertionStartTime = preferredStartTime;
                    return true;
                }
            }

			// This runs only if the preferred time fits no gap. The element goes at the start of
			// the earliest gap long enough for it; in the example above, a 4-second element lands
			// at 12.
			for (var i = 0; i <= otherElements.Count(); ++i)
            {
				var currentEndTime = (i == 0) ? 0 : otherElements[i - 1].StartTime + otherElements[i-1].Duration;
				var nextStartTime = (i == otherElements.Count()) ? _settings.MaxClipDuration (AccountService.PremiumEnabled) : otherElements[i].StartTime;

                if ((nextStartTime - currentEndTime) >= element.Duration)
                {
                    insertionStartTime = currentEndTime;
                    return true;
                }
            }
            return false;
        }

        #region UploadVideoFile

		/// <summary>
		///  Uploads a video file from a local filesystem to the backend
		/// </summary>
		/// <returns>The task which contains the backen response ContentItem</returns>
		/// <param name="videoFilePath">the video file path, which should be uploaded to the backend</param>
		/// <param name="title">Title, which will be used for the video</param>
		/// <param name="cancellationToken">The cancellation token for the upload task</param>
		/// <param name="toastMessage">Determines, if Toastmessages should be displayed or not</param>
		protected async Task<ContentItem> UploadVideoFile(string videoFilePath, 
            string title, CancellationToken cancellationToken, bool toastMessage = true)
        {
            var fileStore = Mvx.Resolve<IMvxFileStore>();
            byte[] fileData;
            // An unreadable file yields null, not an exception.
            if (!fileStore.TryReadBinaryFile(videoFilePath, out fileData))
                return null;

			_trace.Trace(MvxTraceLevel.Diagnostic, "Upload", string.Format("Upload {0} ({1} Bytes)", title, fileData.Length));

            const int retries = 3;
            for (var i = 0; i <= retries; ++i)
            {
                try
                {
                    // Upload finished successfully
                    return await _uploadRepository.UploadVideo(fileData, title, Path.GetFileName(videoFilePath), cancellationToken, 
                        toastMessage, VideoFilterEffect).ConfigureAwait(false);
                }
                catch (OperationCanceledException ex)
                {
                    // Rethrows when any registered source has cancellation requested, or after the
                    // last pass. Otherwise it tries again with the same token, so there are
                    // retries + 1 = 4 attempts in all.
                    var cancellationTokenSourceByTimeout = CancellationTokenSources.FirstOrDefault(t => t.Token.IsCancellationRequested);
                    if ((cancellationTokenSourceByTimeout != null) || (i == retries))
                    {
                        // Registered sources are dropped before rethrowing, so the next upload
                        // does not find this cancelled source and give up at once.
                        CancellationTokenSources.Clear();
                        throw ex;
                    }
                    // Upload cancelled by timeout -> retry
					_trace.Trace(MvxTraceLevel.Warning, "Upload", string.Format("Upload cancelled by timeout {0} ({1} Bytes) -> retry {2}", 
						title, fileData.Length, (i+1)));
                }
            }
            return null;
        }

        #endregion

		/// <summary>
		///  Uploads a image file from a local filesystem to the backend
		/// </summary>
		/// <returns>The task which contains the backend response ContentItem</returns>
		/// <param name="imageFilePath">the image file path, which should be uploaded to the backend</param>
		/// <param name="title">Title, for the image</param>
		/// <param name="cancellationToken">The cancellation token for the upload task</param>
		/// <param name="toastMessage">Determines, if Toastmessages should be displayed or not</param>
		protected async Task<ContentItem> UploadImageFile(string imageFilePath, 
			string title, CancellationToken cancellationToken, bool toastMessage = true)
		{
			var fileStore = Mvx.Resolve<IMvxFileStore>();
			byte[] fileData;
			if (!fileStore.TryReadBinaryFile(imageFilePath, out fileData))
				return null;

			_trace.Trace(MvxTraceLevel.Diagnostic, "Upload", string.Format("Upload {0} ({1} Bytes)", title, fileData.Length));

			const int retries = 3;
			for (var i = 0; i <= retries; ++i)
			{
				try
				{
					// Upload finished successfully
					ContentItem contentItem = await _uploadRepository.Upload(MediaType.Picture, fileData, title, 
						Path.GetFileName(imageFilePath), cancellationToken, toastMessage).ConfigureAwait(false);
					// The local file is deleted only after the backend has returned an item. A
					// failed deletion is logged and does not fail the upload.
					if (contentItem != null)
					{
						// Remove the local file for memory, performance (upload of temporary files) and security (privacy) reasons.
						try
						{
							fileStore.DeleteFile (imageFilePath);
						}
						catch
						{
							_trace.Trace(MvxTraceLevel.Warning, "Upload image file deletion", string.Format("Image file could not be deleted after upload.  Title: {0}. File data length: {1}.", title, fileData.Length));
						}
					}
					return contentItem;
				}
				catch (OperationCanceledException ex)
				{
					var cancellationTokenSourceByTimeout = CancellationTokenSources.FirstOrDefault(t => t.Token.IsCancellationRequested);
					if ((cancellationTokenSourceByTimeout != null) || (i == retries))
					{
						CancellationTokenSources.Clear();
						throw ex;
					}
					// Upload cancelled by timeout -> retry
					_trace.Trace(MvxTraceLevel.Warning, "Upload", string.Format("Upload cancelled by timeout {0} ({1} Bytes) -> retry {2}", 
						title, fileData.Length, (i+1)));
				}
			}
			return null;
		}

        #region CancelUploadMediaFiles

        /// <summary>
        /// Cancels the upload of a media file to the backend. 
        /// Can be used for cancelling the video file upload after a defined timeout.
        /// </summary>
        /// <returns></returns>
        public bool CancelUploadMediaFiles()
        {
			// All registered sources are cancelled, but the list is not cleared here; it is
			// cleared by the upload that rethrows.
			foreach (CancellationTokenSource source in CancellationTokenSources)
            {
                if (source.Token.CanBeCanceled)
                {
                    source.Cancel();
                }
            }
            return true;
        }

        #endregion

        #region UploadComposition

        public async Task<TrackCompositionViewModel> UploadComposition(TrackCompositionViewModel trackComposition,
            ShareModel shareModel, IList<string> videoFiles, 
			bool muteAudioTracksOfVideos = false)
        {
            // prepare backend
            #region videofile clipping

			List<CompositionElementViewModel> videoElements = trackComposition.Tracks
				.SelectMany(t => t.Elements).Where(e => e.MediaType == MediaType.Video 
					&& e.ContentItemId == 0 && !(MediaPool.Instagram == e.MediaPool)).ToList ();

			// Handle video elements
			if (0 < videoElements.Count)
			{
				var videoElementsEnumerator = videoElements.GetEnumerator ();

				var sceneElement = videoElementsEnumerator.MoveNext() ? videoElementsEnumerator.Current : null;
				// Each scene gets its own timeout source. It is replaced only after a
				// cancellation, so a source that is still unused carries over to the next pass.
				CancellationTokenSource sceneCancellationTokenSource = new CancellationTokenSource (TimeSpan.FromMinutes (AbstractRepository.VideoUploadTimeoutMinutes));

				// Each pass registers the source and walks the remaining files. A successful
				// upload removes its file from videoFiles, which the caller sees as well.
				while ((null != sceneElement) && (0 < videoFiles.Count))
				{
					CancellationTokenSources.Add (sceneCancellationTokenSource);
					var filesBefore = videoFiles.Count;
					var enumerator = videoFiles.GetEnumerator ();

					while (enumerator.MoveNext () && (null != sceneElement))
					{
						var file = enumerator.Current;

						var result = await UploadVideoFile (file, sceneElement.Title, sceneCancellationTokenSource.Token);

						if (null == result)
						{
							// failed to upload file

							// move to next file
							continue;
						}

						videoFiles.Remove (file);

						if (null != (sceneElement) && !result.Id.Equals(0))
						{
							if (muteAudioTracksOfVideos) sceneElement.Volume = 0;
							// Set image width and height
							sceneElement.ImageWidth = result.MaxWidth;
							sceneElement.ImageHeight = result.MaxHeight;
							// The scene names the uploaded file. It is already in its track, so it
							// is filled in place rather than added a second time.
							sceneElement.SetContentItem (result);
							// advance enumerators
							sceneElement = (videoElementsEnumerator.MoveNext ()) ? videoElementsEnumerator.Current : null;
						}

						// videoFiles has changed, so the pass ends here: on to the next scene, or the same one again
						break;
					}
					// A pass that uploads nothing ends the loop instead of trying the same files forever.
					if (videoFiles.Count == filesBefore)
						break;
					if (sceneCancellationTokenSource.IsCancellationRequested)
					{
						sceneCancellationTokenSource = new CancellationTokenSource (TimeSpan.FromMinutes (AbstractRepository.VideoUploadTimeoutMinutes));
					}
				}
			}

			#endregion

			// Pictures swapped in from the device (the wizard) are uploaded, so the composition
			// names the uploaded files.
			var imageCancellationTokenSource = new CancellationTokenSource (TimeSpan.FromMinutes (AbstractRepository.VideoUploadTimeoutMinutes));
			CancellationTokenSources.Add (imageCancellationTokenSource);
			foreach (var image in trackComposition.Tracks.SelectMany(t => t.Elements)
				.Where(e => e.MediaType == MediaType.Picture && e.ContentItemId == 0 && !(MediaPool.Instagram == e.MediaPool || MediaPool.Facebook == e.MediaPool)).ToList ())
			{
				var uploaded = await UploadImageFile (image.Url, image.Title, imageCancellationTokenSource.Token);
				if (null != uploaded)
					image.SetContentItem (uploaded);
			}
			CancellationTokenSources.Remove (imageCancellationTokenSource);

            // send composition to backend
			var updateApiModel = new UpdateTrackCompositionApiModel
			{
				Title = trackComposition.Title,
				Description = trackComposition.Description,
				Privacy = trackComposition.Privacy.ToString(),
				TemplateId = trackComposition.TemplateId,
				Tracks = trackComposition.GetApiTrackModels()
			};
            var composition = await _compositionRepository.PostTrackComposition(updateApiModel);

            // update to message backend
            if (shareModel != null)
            {
                // The share names the composition the backend has just stored.
                shareModel.Id = composition.Id;
                await _shareRepository.Post(shareModel);
            }

            // Delete CurrentComposition if video file and image uploads are complete
            CurrentComposition = null;

			// The server renders the clip now and mails when it is ready.
			_messenger.Publish (new ToastMessage (this, ToastMessageType.Success, CoreResources.UploadFinishedEmail));

            return new TrackCompositionViewModel(await _compositionRepository.GetTrackComposition(composition.Id), this);
        }

        #endregion

 		#region Properties

		/// <summary>
		/// Gets the horizontal rendering resolution of the backend
		/// </summary>
		/// <value>The backend rendering width.</value>
		public float BackendRenderingWidth { get { return 640f; } }

		/// <summary>
		/// Gets the vertical rendering resolution of the backend
		/// </summary>
		/// <value>The backend rendering height.</value>
		public float BackendRenderingHeight { get { return 360f; } }

		#endregion
		#endregion
	}
}
