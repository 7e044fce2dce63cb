/*
 * Drives the composer screen. Init stores a composition id, and LoadData either creates a new
 * composition through the composer service (for id 0) or loads the stored one, then exposes it to
 * bindings. Title and Description edit the loaded composition in place. Element edits such as
 * moving, scaling, volume and deletion are checked by media type and passed to the composer
 * service. Commands connect the view to saving through the composition repository, opening the
 * media library, publishing and cancelling with confirmation. LoadData must assign Composition
 * before the content, title or description members are read, because they use it directly.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.CrossCore.IoC;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.PictureChooser;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using FluentValidation;
using FluentValidation.Results;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class ComposerViewModel : ShBasePageViewModel
    {
        /// <summary>
        /// Injected through the constructor, unlike the other dependencies, which are resolved from
        /// the Mvx container.
        /// </summary>
        private IComposerService _composerService;
        private readonly ICompositionRepository _compositionRepository;
        private readonly IUploadRepository _uploadRepository;
        private readonly IMvxPictureChooserTask _pictureChooser;
        private readonly ISettings _settings;
        /// <summary>
        /// Zero means "create a new composition" to LoadData. Any other value is passed to the
        /// composer service's Load.
        /// </summary>
        private int _compositionId;
        
        private TrackCompositionViewModel _composition;

        private const int MaxPixelDimension = 300;
        private const int DefaultJpegQuality = 64;
        private readonly bool Verbose;

        /// <summary>
        /// Every Mvx.Resolve call below runs at construction, so each of these services and the
        /// validator must already be registered in the container when this view model is built.
        /// </summary>
        public ComposerViewModel(IAnalytics analytics, IComposerService composerService)
            : base(analytics)
        {
            if (Verbose)
                Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "CTOR");

            _composerService = composerService;
            _compositionRepository = Mvx.Resolve<ICompositionRepository>();
            _uploadRepository = Mvx.Resolve<IUploadRepository>();
            _pictureChooser = Mvx.Resolve<IMvxPictureChooserTask>();
            _settings = Mvx.Resolve<ISettings>();

            Validator = Mvx.Resolve<IValidator<ComposerViewModel>>();
        }

        /// <summary>
        /// The id defaults to 0, so navigating here without an id creates a composition. For
        /// example, Init(5) loads composition 5, while Init() calls Create. The page view is
        /// tracked only after loading finishes.
        /// </summary>
        public async Task Init(int id = default(int))
        {
            _compositionId = id;
            await LoadData();

            Analytics.TrackPageView(this);
        }

        /// <summary>
        /// IsLoading is set back to false only when the create or load call completes normally.
        /// </summary>
        public override async Task LoadData()
        {
            IsLoading = true;

            if (_compositionId == default(int))
            {
                if (Verbose)
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "LoadData create Composition");

                Composition = await _composerService.Create();
            }
            else
            {
                if (Verbose)
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "LoadData load Composition");

                Composition = await _composerService.Load(_compositionId);
            }

            IsLoading = false;
            DataLoaded = true;
            // PremiumEnabled reads the account service rather than view model state, so it is
            // re-raised here so that bindings pick up its current value once data is present.
            RaisePropertyChanged(() => PremiumEnabled);
        }

        /// <summary>
        /// Both rendering sizes pass straight through from the composer service and raise no change
        /// notifications of their own.
        /// </summary>
        public float BackendRenderingWidth { get { return _composerService.BackendRenderingWidth; } }

        public float BackendRenderingHeight { get { return _composerService.BackendRenderingHeight; } }

        public string DisplayName { get { return CoreResources.Composer; } }

        public TrackCompositionViewModel Composition
        {
            get { return _composition; }
            set
            {
                if (Verbose)
                    Mvx.Resolve<IMvxTrace>().Trace(MvxTraceLevel.Diagnostic, GetType().Name, "set Composition");

                _composition = value;
                RaisePropertyChanged(() => Composition);
            }
        }

        public bool CompositionHasContent
        {
            // True when at least one track holds any element, whatever its media type. Cancel uses
            // this to decide whether to ask for confirmation.
            get { return Composition.Tracks.Any(track => track.Elements.Any()); }
        }

        public bool CompositionHasVisualContent
        {
            get
            {
                // Only video and picture elements count. A composition whose tracks hold only
                // sound or music returns false here, so Publish shows the invalid-composition
                // alert instead of navigating.
                return Composition.Tracks.Any(track => track.Elements.Any(element =>
                    element.MediaType == MediaType.Video ||
                    element.MediaType == MediaType.Picture));
            }
        }

        public string Title
        {
            get { return Composition.Title; }
            set
            {
                // Assigning an equal value returns early, so no change notification is raised and
                // the composition is left untouched.
                if (Composition.Title == value)
                    return;

                Composition.Title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string Description
        {
            get { return Composition.Description; }
            set
            {
                if (Composition.Description == value)
                    return;

                Composition.Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public bool IsPlaying { get; set; }

        public bool PremiumEnabled { get { return AccountService.PremiumEnabled; } }

        private async void Save()
        {
            // Two checks run in order: first this view model's own validator, then the
            // composition's Validate. A save is posted only if both pass.
            if (!Validate())
                return;

            if (Composition.Validate())
            {
                // The title and description come from the properties backed by Composition, and
                // the track list is converted to API models at save time.
                var model = new UpdateTrackCompositionApiModel
                {
                    Title = Title,
                    Description = Description,
                    Tracks = Composition.GetApiTrackModels(),
                };

                try
                {
                    await _compositionRepository.PostTrackComposition(model);
                }
                catch (UnauthorizedAccessException e)
                {
                    // Navigation to login happens only when the unauthorized handler returns true.
                    // In either case the save is dropped without a retry.
                    if (this.HandleUnauthorizedAccess(e))
                    {
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                }
                catch (WebException e)
                {
                    this.HandleWebException(e);
                }
            }
            else
            {
                // The composition's errors are appended to the view model's ValidationResult,
                // which is created first if it is still null, so the view sees both sets of errors
                // through a single property.
                foreach (var error in Composition.ValidationResult.Errors)
                    (ValidationResult ?? (ValidationResult = new ValidationResult())).Errors.Add(error);

                RaisePropertyChanged(() => ValidationResult);
            }
        }

        private void OpenMediathek(MediaType initialMediaType)
        {
            // Opening by media type always targets the media center pool.
            ShowViewModel<MediathekViewModel>(
                new
                {
                    mediaType = initialMediaType,
                    mediaPool = MediaPool.MediaCenter
                });
        }

        private void TriggerReloadComposition()
        {
            // Re-raises every property so bindings re-read the composition. It does not fetch
            // anything from the composer service again.
            RaiseAllPropertiesChanged();
        }

        /// <summary>
        /// Opening by pool always starts on pictures; the uploads command uses this overload with
        /// the private pool.
        /// </summary>
        private void OpenMediathek(MediaPool initialMediaPool)
        {
            ShowViewModel<MediathekViewModel>(
                new
                {
                    mediaType = MediaType.Picture,
                    mediaPool = initialMediaPool
                });
        }

        private async void Publish()
        {
            if (CompositionHasVisualContent)
            {
                ShowViewModel<UploadShakeViewModel>();
            }
            else
            {
                Mvx.Resolve<IUserInteraction>().Alert(CoreResources.ComposerInvalidError, null, string.Empty, CoreResources.Ok);
            }
        }

        private async void Cancel()
        {
            if (CompositionHasContent)
            {
                // The prompt appears only when the composition has elements. An empty composition
                // goes straight back to the main view, and answering No leaves the user on the
                // composer.
                if (!await Mvx.Resolve<IUserInteraction>().ConfirmAsync(CoreResources.ComposerCancelPrompt,
                    string.Empty, CoreResources.Yes, CoreResources.No))
                {
                    return;
                }
            }

            ShowViewModel<MainViewModel>();
        }

        /// <summary>
        /// The track index and position are passed unchanged to the composer service, which decides
        /// whether the move happens.
        /// </summary>
        public void TryMoveElementToPositionInTrack(CompositionElementViewModel element, double position, int trackIdx)
        {
            _composerService.TryMoveElementToPositionInTrack(element, position, trackIdx);
        }

        public void ClearTrack(int trackIdx)
        {
            _composerService.ClearTrack(trackIdx);
        }

        public void SetImageCenter(CompositionElementViewModel image, float normalizedX, float normalizedY)
        {
            // The four image operations below accept only picture elements and throw
            // ArgumentException for anything else, before the composer service is called.
            if (image.MediaType != MediaType.Picture)
                throw new ArgumentException();

            _composerService.SetImageCenter(image, normalizedX, normalizedY);
        }

        public void GetNormalizedImageCenter(CompositionElementViewModel image, out float posX, out float posY)
        {
            if (image.MediaType != MediaType.Picture)
                throw new ArgumentException();

            _composerService.GetNormalizedImageCenter(image, out posX, out posY);
        }

        public void ScaleImage(CompositionElementViewModel image, float heightNormalizedScale)
        {
            if (image.MediaType != MediaType.Picture)
                throw new ArgumentException();

            _composerService.ScaleImage(image, heightNormalizedScale);
        }

        public void SetImageDuration(CompositionElementViewModel image, double duration)
        {
            if (image.MediaType != MediaType.Picture)
                throw new ArgumentException();

            _composerService.SetImageDuration(image, duration);
        }

        public void SetElementVolume(CompositionElementViewModel element, int volume)
        {
            // This is the opposite guard: volume applies to any media type except pictures, so
            // passing a picture throws here.
            if (element.MediaType == MediaType.Picture)
                throw new ArgumentException();

            _composerService.SetElementVolume(element, volume);
        }

        public void DeleteElement(CompositionElementViewModel element)
        {
            _composerService.DeleteElement(element);
        }

        /// <summary>
        /// Every read of a command property builds a new MvxCommand, so a binding gets a fresh
        /// instance each time it reads the property.
        /// </summary>
        public ICommand SaveCommand { get { return new MvxCommand(Save); } }

        public ICommand GoPremiumCommand { get { return new MvxCommand(GoPremium); } }

        public ICommand PlayPauseCommand { get { return new MvxCommand(PlayPause); } }

        public ICommand OpenMediathekSoundCommand
        {
            get { return new MvxCommand(() => this.OpenMediathek(MediaType.Sound)); }
        }

        public ICommand OpenMediathekPictureCommand
        {
            get { return new MvxCommand(() => this.OpenMediathek(MediaType.Picture)); }
        }

        public ICommand OpenMediathekMusicCommand
        {
            get { return new MvxCommand(() => this.OpenMediathek(MediaType.Music)); }
        }

        public ICommand OpenMediathekVideoCommand
        {
            get { return new MvxCommand(() => this.OpenMediathek(MediaType.Video)); }
        }

        public ICommand OpenMediathekSpeechCommand
        {
            get { return new MvxCommand(() => this.OpenMediathek(MediaType.Speech)); }
        }

        public ICommand OpenMediathekUploadsCommand
        {
            // Opens the media library on the user's private pool.
            get { return new MvxCommand(() => this.OpenMediathek(MediaPool.Private)); }
        }

        public ICommand CancelCompositionCommand
        {
            get { return new MvxCommand(Cancel); }
        }

        public ICommand PublishCommand
        {
            get { return new MvxCommand(Publish); }
        }

        public ICommand TriggerReloadCompositionCommand
        {
            get { return new MvxCommand(TriggerReloadComposition); }
        }

        public ICommand UpdatePremiumEnabledCommand
        {
            // Raises the PremiumEnabled change so the view re-reads the account service, for
            // example after returning from the premium screen.
            get { return new MvxCommand(() => RaisePropertyChanged(() => PremiumEnabled)); }
        }

        public void GoPremium()
        {
            this.ShowViewModel<PremiumViewModel>();
        }

        private void PlayPause()
        {
            // This only flips the flag.
            IsPlaying = !IsPlaying;
        }
    }
}
