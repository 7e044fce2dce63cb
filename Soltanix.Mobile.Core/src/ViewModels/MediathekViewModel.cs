/*
 * Drives the media library page, where the user picks one of five sources and a media type and the
 * two are kept consistent. Choosing a source, through ActiveSource or ActiveMediaPool, stops sound
 * preview and enables only the types that source supports. It then hands the current type to the
 * source or loads the source's data. Choosing a type through ActiveMediaType or
 * ActiveMediaTypeModel falls back to the MediaCenter pool when the active source lacks that type,
 * then stores the type on the source. Init applies the navigation parameters, and a change to any
 * source's IsSubfolder refreshes the back button state.
 */
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.ViewModels;
using Common.Core.Services;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Mediathek;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class MediathekViewModel : BasePageViewModel
    {
        private IMediathekSource _activeSource;

        private MediaTypeSelectorViewModel _activeMediaTypeModel;

        /// <summary>
        /// Fixed to false here, so the diagnostic traces below stay off.
        /// </summary>
        private readonly bool Verbose = false;

        public MediathekViewModel(IAnalytics analytics)
            : base(analytics)
        {
            #region Initialize Sources

            // Order matters: the first source is the default, and the ActiveMediaPool setter picks
            // the first source whose pool matches.
            Sources = new ObservableCollection<IMediathekSource>();

            var mediathekRepository = Mvx.Resolve<IMediathekRepository>();

            Sources.Add(new SoltanixViewModel(mediathekRepository));
            Sources.Add(new UploadsViewModel(mediathekRepository));
            Sources.Add(new FacebookViewModel());
            Sources.Add(new InstagramViewModel());
            Sources.Add(new DropboxViewModel());

            #endregion

            #region Initialize Media Types

            // All types start enabled; the first one, Video, is the default through the
            // ActiveMediaTypeModel getter.
            MediaTypes = new ObservableCollection<MediaTypeSelectorViewModel>();
            MediaTypes.Add(new MediaTypeSelectorViewModel
            {
                MediaType = MediaType.Video,
                Caption = CoreResources.MediaType_Video,
                Enabled = true,
            });
            MediaTypes.Add(new MediaTypeSelectorViewModel
            {
                MediaType = MediaType.Picture,
                Caption = CoreResources.MediaType_Picture,
                Enabled = true,
            });
            MediaTypes.Add(new MediaTypeSelectorViewModel
            {
                MediaType = MediaType.Music,
                Caption = CoreResources.MediaType_Music,
                Enabled = true,
            });
            MediaTypes.Add(new MediaTypeSelectorViewModel
            {
                MediaType = MediaType.Sound,
                Caption = CoreResources.MediaType_Sound,
                Enabled = true,
            });
            MediaTypes.Add(new MediaTypeSelectorViewModel
            {
                MediaType = MediaType.Speech,
                Caption = CoreResources.MediaType_Speech,
                Enabled = true,
            });

            #endregion


            // The field is set directly, bypassing the setter, so construction stops no preview,
            // updates no types and loads no data.
            _activeSource = Sources.First();

            #region Register events

            foreach (var source in Sources)
            {
                // Lets the back button state follow subfolder navigation in any source.
                source.PropertyChanged += source_PropertyChanged;
            }

            #endregion
        }

        public async System.Threading.Tasks.Task Init(MediaType mediaType, MediaPool mediaPool)
        {
            if (ActiveSource != null)
            {
                // The pool is set before the type so that the type is applied to the newly chosen
                // source.
                ActiveMediaPool = mediaPool;
                ActiveMediaType = mediaType;
            }

            Analytics.TrackPageView(this);
        }
        
        #region Context Management / Switching

        public IMediathekSource ActiveSource
        {
            // Falls back to the first source if none is set.
            get { return _activeSource ?? (_activeSource = Sources.First()); }
            set
            {
                // Reselecting the same source does nothing, so it does not reload.
                if (value != _activeSource)
                {
                    _activeSource = value;
#pragma warning disable 162
                    if (Verbose)
                        Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "SET ActiveSource: {0}", _activeSource.Caption);
#pragma warning restore 162
                    Mvx.Resolve<ISoundPreviewService>().Stop();

                    // The enabled flags are updated before the notices, so views see flags that
                    // match the new source. This may also switch the active type to one the source
                    // supports.
                    this.UpdateMediaTypes();

                    RaisePropertyChanged(() => ActiveSource);
                    RaisePropertyChanged(() => ActiveMediaPool);
                    RaisePropertyChanged(() => DetailsBackActive);

                    // If the source's own type differs, the current type is pushed to it.
                    // Otherwise data is loaded only when the source has not loaded yet.
                    if (ActiveMediaType != _activeSource.ActiveMediaType)
                    {
                        _activeSource.ActiveMediaType = ActiveMediaType;
                    }
                    else if (!_activeSource.DataLoaded)
                    {
                        _activeSource.LoadData();
                    }
                }
            }
        }

        public MediaPool ActiveMediaPool
        {
            // The pool is not stored here; it is read from the active source.
            get { return ActiveSource.MediaPool; }
            set
            {
#pragma warning disable 162
                if (Verbose)
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "SET ActiveMediaPool: {0}", value.ToString());
#pragma warning restore 162
                Mvx.Resolve<ISoundPreviewService>().Stop();
                // First throws if no source has the given pool.
                ActiveSource = Sources.First(m => m.MediaPool == value);
            }
        }

        private void UpdateMediaTypes()
        {
            foreach (var type in MediaTypes)
            {
                type.Enabled = ActiveSource.SupportedMediaTypes.Contains(type.MediaType);
            }

            // If the current type is unsupported, the source's first supported type is chosen
            // instead; this throws when that list is empty or no entry in MediaTypes matches.
            if (!ActiveSource.SupportedMediaTypes.Contains(ActiveMediaTypeModel.MediaType))
            {
                ActiveMediaTypeModel = MediaTypes.First(m => m.MediaType == ActiveSource.SupportedMediaTypes.First());
            }
        }

        public ObservableCollection<IMediathekSource> Sources { get; private set; }

        void source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The property is matched by name string, so a rename in the source would silently
            // stop the refresh.
            if (e.PropertyName == "IsSubfolder")
            {
                RaisePropertyChanged(() => DetailsBackActive);
            }
        }

        #endregion

        #region Commands
        public ICommand DetailsBackCommand
        {
            // The active source's close command is looked up when the command runs, not when it is
            // built.
            get { return new MvxCommand(() => ActiveSource.CloseCurrentFolderCommand.Execute(null)); }
        }

        #endregion

        #region Custom Properties

        public bool DetailsBackActive
        {
            get { return ActiveSource.IsSubfolder; }
        }

        #endregion

        #region Media Types

        public MediaTypeSelectorViewModel ActiveMediaTypeModel
        {
            // Defaults to the first type, Video, when nothing is set.
            get { return _activeMediaTypeModel ?? (_activeMediaTypeModel = MediaTypes.First()); }
            set
            {
                if (_activeMediaTypeModel != value)
                {
#pragma warning disable 162
                    if (Verbose)
                        Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "SET ActiveMediaTypeModel: {0} (enabled:{1})", value.Caption, value.Enabled);
#pragma warning restore 162
                    // Example: picking Speech while a source without Speech is active first
                    // switches to the MediaCenter pool, so the type is stored on that source.
                    if (!ActiveSource.SupportedMediaTypes.Contains(value.MediaType))
                    {
                        ActiveMediaPool = MediaPool.MediaCenter;
                    }

                    ActiveSource.ActiveMediaType = value.MediaType;

                    // The stored entry is the one matching what the source reports, which may
                    // differ from value. If nothing matches it is null, and the getter then falls
                    // back to the first type.
                    _activeMediaTypeModel = MediaTypes.FirstOrDefault(m => m.MediaType == ActiveSource.ActiveMediaType);

                    RaisePropertyChanged(() => ActiveMediaTypeModel);
                    RaisePropertyChanged(() => ActiveMediaType);
                    RaisePropertyChanged(() => DetailsBackActive);
                }
            }
        }

        public MediaType ActiveMediaType
        {
            // Derived from the selected entry; no separate field exists.
            get { return ActiveMediaTypeModel.MediaType; }
            set
            {
#pragma warning disable 162
                if (Verbose)
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "SET ActiveMediaType: {0}", value.ToString());
#pragma warning restore 162
                // First throws if the type has no entry in MediaTypes.
                ActiveMediaTypeModel = MediaTypes.First(m => m.MediaType == value);
            }
        }

        public ObservableCollection<MediaTypeSelectorViewModel> MediaTypes { get; private set; }

        #endregion
    }
}
