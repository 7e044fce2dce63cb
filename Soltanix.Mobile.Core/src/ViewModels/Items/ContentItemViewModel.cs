/*
 * Presents one content item from the media library as a list entry that can be previewed, added to
 * the current composition or played. The media pool is chosen once in the constructor from the
 * item's private flag, and CanDelete depends on that pool. The composer service and settings are
 * injected, while the messenger and sound preview service are resolved from the container when the
 * object is built. Adding goes through the composer service, using the view-supplied image size or
 * the item's own size. Toggling selection publishes a message carrying this view model and the
 * item id, and playing passes this view model to the sound preview service.
 */
namespace Soltanix.Mobile.Core.ViewModels.Items
{
    using System;
    using System.Linq.Expressions;
    using System.Windows.Input;

    using Cirrious.CrossCore;
    using Cirrious.CrossCore.Core;
    using Cirrious.MvvmCross.Plugins.Messenger;
    using Cirrious.MvvmCross.ViewModels;

    using Soltanix.Mobile.Core.Enumerations;
    using Soltanix.Mobile.Core.Models;
    using Soltanix.Mobile.Core.Resources;
    using Soltanix.Mobile.Core.Services;

    public class ContentItemViewModel : BaseModelViewModel<ContentItem>, IMediathekItem, IPreviewItem
    {
        private readonly IComposerService _composerService;
        private readonly ISettings _settings;
        private readonly IMvxMessenger _messenger;
        private readonly ISoundPreviewService _soundPreviewService;

        private bool _isPlaying;
        private bool _isBuffering;
        private bool _isAdded;

        public ContentItemViewModel(ContentItem item, IComposerService composerService, ISettings settings) : base(item)
        {
            // Set only here, through the private setter, so the pool never changes after
            // construction.
            MediaPool = item.IsPrivate ? MediaPool.Private : MediaPool.MediaCenter;

            this._composerService = composerService;
            this._settings = settings;

            this._messenger = Mvx.Resolve<IMvxMessenger>();
            this._soundPreviewService = Mvx.Resolve<ISoundPreviewService>();
        }

        /// <summary>
        /// Because the method is async void, the InvalidOperationException and any failure from
        /// AddElement are not returned to the caller. AddToCompositionCommand checks
        /// CanBeAddedToComposition before it runs.
        /// </summary>
        public async void AddToComposition()
        {
            if (!this.CanBeAddedToComposition)
            {
                throw new InvalidOperationException();
            }

            // The -1 and 0 are passed as given to AddElement; the size comes from whatever the
            // view stored in ImageWidth and ImageHeight, else from the item's own size.
            await this._composerService.AddElement(this.Item, this.MediaPool, -1, 0,
                this.ImageWidth > 0 ? this.ImageWidth : this.Item.MaxWidth, this.ImageHeight > 0 ? this.ImageHeight : this.Item.MaxHeight);
        }

        public bool CanBeAddedToComposition
        {
            get
            {
                // Depends only on the item's Duration, which is read-only here, so the result for
                // an item changes only when the composer service's own state changes.
                return this._composerService.CanAddElement(this.Duration);
            }
        }

        public void AddDeleteToComposition()
        {
            // Only publishes a message with this view model and the item id. Whatever adds or
            // removes the item happens in the subscribers.
            this._messenger.Publish(new RefreshSelectedSoundItem(this, this.Item.Id));
        }

        protected void PlaySound()
        {
            // Only Sound and Music pass this check. Any other media type throws before the preview
            // service is called.
            if (this.MediaType != MediaType.Sound && this.MediaType != MediaType.Music)
            {
                throw new InvalidOperationException("Can only play sounds and music!");
            }

            this._soundPreviewService.Play(this);
        }

        internal ContentItem ApiItem
        {
            get
            {
                // Returns the wrapped instance, not a copy.
                return this.Item;
            }
        }

        #region Properties

        public int Id
        {
            get
            {
                return this.Item.Id;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return this._isPlaying;
            }

            set
            {
                this.SetProperty(ref this._isPlaying, value, () => this.IsPlaying);
            }
        }

        public bool IsBuffering
        {
            get
            {
                return this._isBuffering;
            }

            set
            {
                this.SetProperty(ref this._isBuffering, value, () => this.IsBuffering);
            }
        }

        public bool IsAdded
        {
            get
            {
                return this._isAdded;
            }

            set
            {
                this.SetProperty(ref this._isAdded, value, () => this.IsAdded);
            }
        }

        public string ExternalId
        {
            get
            {
                // ExternalId, IsFolder and ParentFolderItem are fixed values: an empty string,
                // false and null for a plain item that has no folder.
                return string.Empty;
            }
        }

        public string Title
        {
            get
            {
                return this.Item.Title;
            }
        }

        public double Duration
        {
            get
            {
                return this.Item.Duration;
            }
        }

        public string DurationText
        {
            get
            {
                // Puts the raw duration into the resource format string. For example, a Duration
                // of 12.5 is passed as 12.5, not rounded.
                return string.Format(CoreResources.SecondsDuration, this.Item.Duration);
            }
        }

        public MediaType MediaType
        {
            get
            {
                return this.Item.MediaType;
            }
        }

        public MediaPool MediaPool { get; private set; }

        public bool IsFolder
        {
            get
            {
                return false;
            }
        }

        public IMediathekItem ParentFolderItem
        {
            get
            {
                return null;
            }
        }

        public bool IsFreeItem
        {
            get
            {
                return this.Item.IsFreeItem;
            }
        }

        public bool IsHd
        {
            get
            {
                // For example, a MaxHeight of 720 gives true, and 719 gives false.
                return this.Item.MaxHeight >= 720;
            }
        }

        public bool CanDelete
        {
            get
            {
                return this.MediaPool == MediaPool.Private;
            }
        }

        /// <summary>
        /// Set by the view. AddToComposition uses each one only when it is above 0, and otherwise
        /// falls back to the item's MaxWidth or MaxHeight.
        /// </summary>
        public float ImageWidth { get; set; }
        public float ImageHeight { get; set; }

        public string ThumbUrl
        {
            get
            {
                // When the item has no "thumb" link, a thumbnail address is built from the item
                // id, the media type name, the file extension, a fixed 320 by 180 size and the API
                // client id and secret from settings. Nothing is cached, so each read builds it
                // again.
                string thumbUrl = this.Item.GetHref("thumb");
                if (string.IsNullOrWhiteSpace(thumbUrl))
                {
                    thumbUrl = string.Format("https://media.example/api/v2/thumbs?id={0}&mediaType={1}&extension={2}&width={3}&height={4}&clientId={5}&clientSecret={6}",
                        this.Item.Id,
                        this.Item.MediaType,
                        this.Item.FileExtension,
                        320,
                        180,
                        this._settings.ApiClientId,
                        this._settings.ApiClientSecret);
                }

                return thumbUrl;
            }
        }

        public string MediaUrl
        {
            get
            {
                // Built from the item on every read.
                return this.Item.GetStreamUrl();
            }
        }

        #endregion Properties

        #region Commands

        /// <summary>
        /// Each read creates a new command object, so views should keep the one they bind to rather
        /// than compare instances. It runs only while the composition has room for the item.
        /// </summary>
        public ICommand AddToCompositionCommand
        {
            get
            {
                return new MvxCommand(() => this.AddToComposition(), () => this.CanBeAddedToComposition);
            }
        }

        public ICommand AddDeleteToCompositionCommand
        {
            get
            {
                // A new command on every read, with no can-execute check, so it is always enabled.
                return new MvxCommand(() => this.AddDeleteToComposition());
            }
        }

        public ICommand PlaySoundCommand
        {
            get
            {
                // Also always enabled. For media other than sound or music, running it throws from
                // PlaySound.
                return new MvxCommand(() => this.PlaySound());
            }
        }

        #endregion
    }
}
