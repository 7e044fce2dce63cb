/*
 * Represents one Facebook photo, video or album in the media library. It holds the data its
 * creator sets and answers the library's questions with fixed values: always free, never HD, never
 * deletable. Whether it can be added to a composition is decided by the composer service, and
 * adding it reuses the Instagram item's add routine.
 */
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.Enumerations;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core
{
	public class FacebookMediathekItem : IMediathekItem, IPreviewItem
	{
		readonly IComposerService _composerService;

		public FacebookMediathekItem (IComposerService composerService)
		{
			_composerService = composerService;
		}

		#region IMediathekItem Members

		public string ExternalId {
			get;
			set;
		}

		public string Title {
			get;
			set;
		}

		public string ThumbUrl {
			get;
			set;
		}

		public string MediaUrl {
			get;
			set;
		}

		public double Duration {
			get;
			set;
		}

		public string DurationText {
			get {
				// Duration is read as a picture count for folders and as seconds otherwise: a
				// folder with Duration 12 shows the PicturesCount text with 12, a picture with 5
				// shows the SecondsDuration text with 5, and a video shows nothing.
				return (MediaType == MediaType.Video) ? string.Empty : ((IsFolder) ? string.Format (CoreResources.PicturesCount, Duration) : string.Format (CoreResources.SecondsDuration, Duration));
			}
		}

		public MediaType MediaType {
			get;
			set;
		}

		public MediaPool MediaPool {
			get { return MediaPool.Facebook; }
		}

		public bool IsFolder {
			get;
			set;
		}

		public IMediathekItem ParentFolderItem {
			get;
			set;
		}

		public bool IsFreeItem {
			get { return true; }
		}

		public bool IsHd {
			get { return false; }
		}

		public bool CanDelete {
			get { return false; }
		}

		public bool IsPlaying {
			get;
			set;
		}

		public bool IsBuffering {
			get;
			set;
		}

		public float ImageWidth {
			get;
			set;
		}

		public float ImageHeight {
			get;
			set;
		}

		public bool CanBeAddedToComposition {
			// Re-evaluated on every read, so it follows whatever the composer service decides for
			// the current Duration at that moment.
			get { return _composerService.CanAddElement (Duration); }
		}

		public ICommand AddToCompositionCommand {
			// A new command is created on every read, and each one calls Add.
			get { return new MvxCommand (Add); }
		}

		void Add ()
		{
			// Added as an Instagram item is: by its MediaUrl, with its size to place a picture.
			InstagramMediathekItem.Add (this, _composerService);
		}

		#endregion
	}
}
