/*
 * Holds the state shared by each media source screen: the items shown, the chosen media type, the
 * opened folder and the free, HD and search filters. Subclasses set SupportedMediaTypes, Caption
 * and MediaPool and implement LoadData, which reads this state and refills ContentItems. Changing
 * the media type, a filter or the open folder calls LoadData again. Folder changes await the load,
 * while the property setters start it without waiting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Common.Core.ViewModels;

namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    public abstract class BaseMediathekViewModel : Common.Core.ViewModels.BaseViewModel, IMediathekSource, ILoadData
    {
        protected IComposerService ComposerService;
        protected ISettings Settings;

        protected BaseMediathekViewModel()
        {
            // Created once here and kept; subclasses clear and refill this same instance rather
            // than replace it.
            this.ContentItems = new System.Collections.ObjectModel.ObservableCollection<IMediathekItem>();
            this.ComposerService = Mvx.Resolve<IComposerService>();
            this.Settings = Mvx.Resolve<ISettings>();
            this.SupportsSearch = false;
        }

        public string Caption { get; protected set; }

        public IList<MediaType> SupportedMediaTypes { get; protected set; }
        protected MediaType _activeMediaType;

        public virtual MediaType ActiveMediaType
        {
            get
            {
                return this._activeMediaType;
            }
            set
            {
                // While DataLoaded is false, setting the same type still reloads.
                // SupportedMediaTypes must be assigned before this setter runs, since Contains is
                // called on it.
                if (value != this._activeMediaType || !this.DataLoaded)
                {
                    // An unsupported type falls back to the first supported one; for example,
                    // Speech on a source listing Video and Picture becomes Video.
                    this._activeMediaType = this.SupportedMediaTypes.Contains(value) ? value : this.SupportedMediaTypes.FirstOrDefault();

                    if (this.Verbose)
                    {
                        Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, this.GetType().Name, "SET ActiveMediaType: {0}", this.ActiveMediaType.ToString());
                    }
                    // The returned task is not awaited, so the change notification below can go
                    // out while the load is still running.
                    this.LoadData();
                    this.RaisePropertyChanged(() => ActiveMediaType);
                }

            }
        }

        /// <summary>
        /// Passing null returns to the top level, and opening the folder that is already open does
        /// nothing. The load is awaited before IsSubfolder is raised.
        /// </summary>
        public async Task OpenFolder(IMediathekItem folder)
        {
            if (folder != this._activeFolderItem)
            {
                this._activeFolderItem = folder;
                await this.LoadData();

                this.RaisePropertyChanged(() => IsSubfolder);
            }
        }

        protected IMediathekItem _activeFolderItem;

        public ICommand CloseCurrentFolderCommand
        {
            get
            {
                // A new command is built on each read, and the task from CloseCurrentFolder is not
                // awaited.
                return new MvxCommand(() => this.CloseCurrentFolder());
            }
        }

        private async Task CloseCurrentFolder()
        {
            if (this._activeFolderItem != null)
            {
                // A folder without a parent leads back to the top level, where IsSubfolder turns
                // false.
                await this.OpenFolder(this._activeFolderItem.ParentFolderItem);
            }
        }

        public bool IsSubfolder
        {
            get
            {
                return this._activeFolderItem != null;
            }
        }

        public MediaPool MediaPool { get; protected set; }

        public System.Collections.ObjectModel.ObservableCollection<IMediathekItem> ContentItems { get; protected set; }

        private TtsSetupResult _ttsSetupResult;

        public TtsSetupResult TtsSetupResult
        {
            get
            {
                return _ttsSetupResult;
            }
            set
            {
                this.SetProperty(ref this._ttsSetupResult, value);
            }
        }

        public bool DataLoaded { get; protected set; }

        public abstract Task LoadData();

        public bool SupportsSearch { get; protected set; }

        private bool _freeOnly;

        public bool FreeOnly
        {
            get
            {
                return this._freeOnly;
            }
            set
            {
                // A changed filter lists the source's content again.
                if (this.SetProperty(ref this._freeOnly, value))
                    this.LoadData();
            }
        }

        private bool _hdOnly;

        public bool HdOnly
        {
            get
            {
                return this._hdOnly;
            }
            set
            {
                // A changed filter lists the source's content again.
                if (this.SetProperty(ref this._hdOnly, value))
                    this.LoadData();
            }
        }

        private string _searchTerm;

        public string SearchTerm
        {
            get
            {
                return this._searchTerm;
            }
            set
            {
                // A changed filter lists the source's content again.
                if (this.SetProperty(ref this._searchTerm, value))
                    this.LoadData();
            }
        }

        /// <summary>
        /// Forwards the base class's loading flag to the interface.
        /// </summary>
        bool IMediathekSource.IsLoading { get { return base.IsLoading; } }

        private readonly bool Verbose;
    }
}
