/*
 * Represents one Instagram media entry in the media library. The caller fills in its metadata,
 * while the pool, free, HD and delete flags are fixed. Its add command builds a content item, then
 * a composition element model, then an element view model, in that order, and hands the result to
 * the composer service. The static Add takes any IMediathekItem, so other remote items can use the
 * same path.
 */
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Enumerations;
using Cirrious.CrossCore;
using System.IO;

namespace Soltanix.Mobile.Core.Services
{
	public class InstagramMediathekItem : IMediathekItem, IPreviewItem
	{
		private IComposerService _composerService;

		public InstagramMediathekItem (IComposerService composerService)
		{
			_composerService = composerService;

		}

		public string ExternalId { get; set; }

		public string Title { get; set; }

		public string ThumbUrl { get; set; }

		public string MediaUrl { get; set; }

		public double Duration { get; set; }

		/// <summary>
		/// Fills the localized seconds template with Duration; a Duration of 12.5 puts 12.5 into
		/// the template's placeholder.
		/// </summary>
		public string DurationText {
			get {
				return string.Format (Resources.CoreResources.SecondsDuration, Duration);
			}
		}

		public MediaType MediaType { get; set; }

		public MediaPool MediaPool { 
			get {
				return MediaPool.Instagram;
			}
		}

		public bool IsFolder { get; set; }

		public IMediathekItem ParentFolderItem { get; set; }

		public bool IsFreeItem { 
			get {
				return true;
			}
		}

		public bool IsHd { 
			get { 
				return false; 
			} 
		}

		public bool CanDelete { 
			get {
				return false;
			} 
		}

		public bool IsPlaying { get; set; }

		public bool IsBuffering { get; set; }

		public float ImageWidth { get; set; }

		public float ImageHeight { get; set; }

		/// <summary>
		/// Asks the composer service on every read whether an element of this Duration still fits,
		/// so the answer tracks the composition's current state.
		/// </summary>
		public bool CanBeAddedToComposition {
			get {
				return _composerService.CanAddElement(Duration);
			}
		}

		/// <summary>
		/// Each read creates a new command instance bound to the private Add.
		/// </summary>
		public ICommand AddToCompositionCommand {
			get {
				return new MvxCommand (Add);
			}
		}

		private void Add ()
		{
			Add (this, _composerService);
		}

		/// <summary>
		/// Adds a remote item (Instagram, Facebook) by its MediaUrl.
		/// </summary>
		internal static void Add (IMediathekItem item, IComposerService composerService)
		{
			// The file extension is taken from the media URL, so a URL ending in clip.mp4 gives
			// ".mp4".
			var contentItem = new ContentItem () {
				                  MediaType = item.MediaType,
				                  Title = item.Title,
				                  Duration = item.Duration,
				                  IsPrivate = true,
				FileExtension = Path.GetExtension(item.MediaUrl)
			};
			// Url and ExternalUrl both hold the remote media URL, and MediaPool carries over from
			// the source item.
			var element = new CompositionElementModel (contentItem, 0) {
				                           Url = item.MediaUrl,
				                           IsNewlyAdded = true,
				                           ExternalUrl = item.MediaUrl,
				                           MediaPool = item.MediaPool
			                           };
			// Image size and thumbnail come from the library item, so the composer can lay out the
			// element before loading the media.
			var elementViewModel = new CompositionElementViewModel (element) {
				                                   ImageWidth = item.ImageWidth,
				                                   ImageHeight = item.ImageHeight,
				                                   ThumbUrl = item.ThumbUrl,
				                                   Url = item.MediaUrl
			                                   };
			
			composerService.AddElement (elementViewModel, -1);
		}
	}
}
