/*
 * Wraps one composition element model for binding in an editor. Most properties read and write the
 * wrapped model directly and raise a change only when the new value differs, while the playing,
 * buffering and thumbnail state live in this view model. The Url getter fills an empty model URL
 * from the stream URL, and setting Url also sets ThumbUrl. ReplaceFromUrl and SetContentItem swap
 * the element's source and then assign Url, so both Url and ThumbUrl are raised. GetApiModel hands
 * back the same model instance with every edit already in it.
 */
namespace Soltanix.Mobile.Core.ViewModels.Items
{
    using System.Linq.Expressions;

    using Cirrious.CrossCore;
    using Cirrious.MvvmCross.ViewModels;

    using Soltanix.Mobile.Core.Enumerations;
    using Soltanix.Mobile.Core.Models;
    using Soltanix.Mobile.Core.Services;

    public class CompositionElementViewModel : BaseModelViewModel<CompositionElementModel>, IPreviewItem
    {
        private bool _isPlaying;
        private bool _isBuffering;
        /// <summary>
        /// Caches the resolved thumbnail. The Url setter overwrites it, and any empty or whitespace
        /// value makes the getter resolve it again.
        /// </summary>
        private string _thumbUrl;

        public CompositionElementViewModel(CompositionElementModel item) : base(item)
        {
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

        public string MediaUrl
        {
            get
            {
                // Built from the model on each read, unlike Url, which stores the stream URL back
                // into the model.
                return this.Item.GetStreamUrl();
            }
        }

        public override bool IsNew
        {
            get
            {
                // Only the element's own Id counts here. ReplaceFromUrl zeroes ContentItemId, not
                // Id, so a replaced element keeps its IsNew value.
                return this.Item.Id == 0;
            }
        }

        public bool CanBeAddedToComposition
        {
            get
            {
                // The composer service is resolved from the container on every read and given the
                // current Duration. Changing Duration raises no change for this property, so bound
                // views must query it again.
                return Mvx.Resolve<IComposerService>().CanAddElement(this.Duration);
            }
        }

        public int ContentItemId
        {
            get
            {
                return this.Item.ContentItemId;
            }
        }

        public double StartTime
        {
            get
            {
                return this.Item.StartTime;
            }

            set
            {
                // The inequality guard means that assigning the same value raises nothing. The
                // setters below follow the same pattern.
                if (this.Item.StartTime != value)
                {
                    this.Item.StartTime = value;
                    this.RaisePropertyChanged(() => this.StartTime);
                }
            }
        }

        public double Duration
        {
            get
            {
                return this.Item.Duration;
            }

            set
            {
                if (this.Item.Duration != value)
                {
                    this.Item.Duration = value;
                    this.RaisePropertyChanged(() => this.Duration);
                }
            }
        }

        /// <summary>
        /// MaxWidth and MaxHeight read and write the model's Width and Height.
        /// </summary>
        public int MaxWidth
        {
            get
            {
                return this.Item.Width;
            }

            set
            {
                if (this.Item.Width != value)
                {
                    this.Item.Width = value;
                    this.RaisePropertyChanged(() => this.MaxWidth);
                }
            }
        }

        public int MaxHeight
        {
            get
            {
                return this.Item.Height;
            }

            set
            {
                if (this.Item.Height != value)
                {
                    this.Item.Height = value;
                    this.RaisePropertyChanged(() => this.MaxHeight);
                }
            }
        }

        /// <summary>
        /// These plain properties are not stored in the model and raise no change notification.
        /// </summary>
        public float ImageWidth { get; set; }
        public float ImageHeight { get; set; }

        public float Scale
        {
            get
            {
                return this.Item.Scale;
            }

            set
            {
                if (this.Item.Scale != value)
                {
                    this.Item.Scale = value;
                    this.RaisePropertyChanged(() => this.Scale);
                }
            }
        }

        public int PosX
        {
            get
            {
                return this.Item.PosX;
            }

            set
            {
                if (this.Item.PosX != value)
                {
                    this.Item.PosX = value;
                    this.RaisePropertyChanged(() => this.PosX);
                }
            }
        }

        public int PosY
        {
            get
            {
                return this.Item.PosY;
            }

            set
            {
                if (this.Item.PosY != value)
                {
                    this.Item.PosY = value;
                    this.RaisePropertyChanged(() => this.PosY);
                }
            }
        }

        public int Layer
        {
            get
            {
                return this.Item.Layer;
            }

            set
            {
                if (this.Item.Layer != value)
                {
                    this.Item.Layer = value;
                    this.RaisePropertyChanged(() => this.Layer);
                }
            }
        }

        public string Url
        {
            get
            {
                // Reading Url can change the model: a null, empty or whitespace URL is replaced by
                // the stream URL and kept there. A later GetApiModel call then carries that URL.
                if (string.IsNullOrWhiteSpace(this.Item.Url))
                {
                    this.Item.Url = this.Item.GetStreamUrl();
                }

                return this.Item.Url;
            }

            set
            {
                if (this.Item.Url != value)
                {
                    this.Item.Url = value;
                    this.RaisePropertyChanged(() => this.Url);

                    // The new URL also becomes the thumbnail. If it is empty or whitespace, the
                    // next ThumbUrl read falls back to the model's links again.
                    this.ThumbUrl = value;
                }
            }
        }

        public int Volume
        {
            get
            {
                return this.Item.Volume;
            }

            set
            {
                if (this.Item.Volume != value)
                {
                    this.Item.Volume = value;
                    this.RaisePropertyChanged(() => this.Volume);
                }
            }
        }

        public MediaPool MediaPool
        {
            get
            {
                return this.Item.MediaPool;
            }

            set
            {
                if (this.Item.MediaPool != value)
                {
                    this.Item.MediaPool = value;
                    this.RaisePropertyChanged(() => this.MediaPool);
                }
            }
        }

        public string ExternalUrl
        {
            get
            {
                return this.Item.ExternalUrl;
            }

            set
            {
                if (this.Item.ExternalUrl != value)
                {
                    this.Item.ExternalUrl = value;
                    this.RaisePropertyChanged(() => this.ExternalUrl);
                }
            }
        }

        public string FileExtension
        {
            get
            {
                return this.Item.FileExtension;
            }
        }

        public MediaType MediaType
        {
            get
            {
                return this.Item.MediaType;
            }
        }

        public string Title
        {
            get
            {
                return this.Item.Title;
            }
        }

        public string ThumbUrl
        {
            get
            {
                // Tries the first href key, then "Thumbnail", then, for pictures only, the stream
                // URL. If all three come back empty, nothing useful is cached, and the next read
                // tries again.
                if (string.IsNullOrWhiteSpace(this._thumbUrl))
                {
                    this._thumbUrl = this.Item.GetHref("ThumbnailUrl_145x101");
                    if (string.IsNullOrWhiteSpace(this._thumbUrl))
                    {
                        this._thumbUrl = this.Item.GetHref("Thumbnail");
                    }

                    if (string.IsNullOrWhiteSpace(this._thumbUrl) && this.Item.MediaType == MediaType.Picture)
                    {
                        this._thumbUrl = this.Item.GetStreamUrl();
                    }
                }

                return this._thumbUrl;
            }

            set
            {
                this.SetProperty(ref this._thumbUrl, value, () => this.ThumbUrl);
            }
        }

        public CompositionElementModel GetApiModel()
        {
            // Returns the wrapped instance itself, so later edits through this view model still
            // reach the returned object.
            return this.Item;
        }

        public void ReplaceFromUrl(string url)
        {
            // The content item link is cleared before the URL is set. If the URL equals the
            // current one, the model keeps the cleared id but no change is raised.
            this.Item.ContentItemId = 0;
            this.Url = url;
        }

        public void SetContentItem(ContentItem item)
        {
            // A different media type throws before anything is copied, so the model stays as it
            // was.
            if (item.MediaType != this.Item.MediaType)
            {
                throw new System.ArgumentException("Invalid Mediatype!", "MediaType");
            }

            // These four assignments go straight to the model and raise no change for Title or
            // FileExtension. Only the Url assignment below notifies views.
            this.Item.ContentItemId = item.Id;
            this.Item.AspectRatio = item.AspectRatio;
            this.Item.Title = item.Title;
            this.Item.FileExtension = item.FileExtension;
            // The URL (and with it the thumbnail) is the new item's, as in ReplaceFromUrl.
            this.Url = this.Item.GetStreamUrl();
        }
    }
}
