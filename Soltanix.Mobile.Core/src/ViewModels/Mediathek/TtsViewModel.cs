/*
 * Drives a text-to-speech screen. Construction resolves the services and starts loading voices and
 * suggestion categories from the TTS repository, and each list is exposed with a selection that
 * falls back to its first entry. Text, pitch, rate and voice build a request that the repository
 * turns into a speech element. Changing pitch, rate or voice discards the cached element, so the
 * next preview or add generates a new one. Preview toggles playback through the sound preview
 * service, which calls back on stop to clear the flag. Add stops playback, regenerates the element
 * if the text changed, and then either hands a copy to the composer or signals that the speech is
 * too long.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Messenger;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    public class TtsViewModel : BaseViewModel
    {
        #region Field

        private readonly ITtsRepository _ttsRepository;
        private IComposerService _composerService;
        private ISettings _settings;
        private ISoundPreviewService _soundPreviewService;


        private List<TtsVoice> _voices;
        private List<TtsSuggestionCategory> _suggestionCategories;
        private List<TtsSuggestion> _suggestions;

        private bool _internetConnection = true;
        private string _text;
        /// <summary>
        /// Starts from the preset defaults; the setters then keep later values inside the preset
        /// min/max range.
        /// </summary>
        private int _pitch = TtsPresets.TtsPitchDefault;
        private int _rate = TtsPresets.TtsRateDefault;

        //Only for initialisation
        private TtsVoice _selectedVoice;
        private TtsSuggestionCategory _selectedSuggestionCategory;
        private TtsSuggestion _selectedSuggestion;

        private CompositionElementViewModel _speechItem;
        private bool _playSpeechItem;

        #endregion

        public TtsViewModel() : base()
        {
            _composerService = Mvx.Resolve<IComposerService>();
            _settings = Mvx.Resolve<ISettings>();
            _ttsRepository = Mvx.Resolve<ITtsRepository>();
            _soundPreviewService = Mvx.Resolve<ISoundPreviewService>();
            // DataLoaded is never set, so setup loading starts on every construction.
            if (!DataLoaded)
            {
                Init();
            }
        }

        #region Properties

        public bool IsPremium
        {
            get { return AccountService.PremiumEnabled; }
        }

        //Internet
        public bool InternetConnection
        {
            get { return this._internetConnection; }
            set { this.SetProperty(ref this._internetConnection, value, () => InternetConnection); }
        }

        /// <summary>
        /// Set by LoadData; Voices and SuggestionCategories are taken from this result.
        /// </summary>
        public TtsSetupResult TtsSetupResult { get; private set; }

        public List<TtsVoice> Voices
        {
            get { return _voices; }
            set
            {
                this.SetProperty(ref this._voices, value, () => Voices);
                // Raised again because the getter falls back to the first voice when none was
                // picked, so a new list can change the reported selection.
                RaisePropertyChanged(() => SelectedVoice);
            }
        }

        public List<TtsSuggestionCategory> SuggestionCategories
        {
            get { return _suggestionCategories; }
            set
            {
                this.SetProperty(ref this._suggestionCategories, value, () => SuggestionCategories);
                // Same fallback as for voices: with no chosen category, the first one of the new
                // list is reported.
                RaisePropertyChanged(() => SelectedSuggestionCategory);
            }
        }

        public List<TtsSuggestion> Suggestions
        {
            get { return _suggestions; }
            set
            {
                this.SetProperty(ref this._suggestions, value, () => Suggestions);
                // _selectedSuggestion is left untouched, but views are told to re-read it against
                // the new list.
                RaisePropertyChanged(() => SelectedSuggestion);
                RaisePropertyChanged(() => Text);
            }
        }

        public String Text
        {
            get { return _text; }
            set
            {
                // Text does not clear SpeechItem; instead, the command handlers compare
                // SpeechItem.Title with Text to decide whether to regenerate.
                if (value != _text)
                {
                    _text = value;
                    RaisePropertyChanged(() => Text);
                }
            }
        }

        public int Pitch
        {
            get { return _pitch; }
            set
            {
                if (value != _pitch)
                {
                    // The result is clamped to [TtsPitchMin, TtsPitchMax]. The change check uses
                    // the raw value, so setting max+1 while already at max still raises a notice
                    // and clears SpeechItem.
                    _pitch = Math.Max(TtsPresets.TtsPitchMin, Math.Min(value, TtsPresets.TtsPitchMax));
                    RaisePropertyChanged(() => Pitch);
                    // Dropping the cached element makes the next preview or add request new audio
                    // with this pitch.
                    SpeechItem = null;
                }
            }
        }

        public int Rate
        {
            get { return _rate; }
            set
            {
                if (value != _rate)
                {
                    _rate = Math.Max(TtsPresets.TtsRateMin, Math.Min(value, TtsPresets.TtsRateMax));
                    RaisePropertyChanged(() => Rate);
                    // As with Pitch, a new rate invalidates the cached speech element.
                    SpeechItem = null;
                }
            }
        }

        public TtsVoice SelectedVoice
        {
            // With no explicit choice, the first loaded voice is returned, and GenerateSpeechItem
            // sends its Value. This getter reads Voices, which LoadData fills.
            get { return _selectedVoice == null ? Voices.FirstOrDefault() : _selectedVoice; }
            set { this.SetProperty(ref this._selectedVoice, value, () => SelectedVoice);
                // Runs after SetProperty in every case, so even re-setting the same voice clears
                // the cached element.
                SpeechItem = null;
            }
        }

        public TtsSuggestionCategory SelectedSuggestionCategory
        {
            get { return _selectedSuggestionCategory == null ? SuggestionCategories.FirstOrDefault() : _selectedSuggestionCategory; }
            set
            {
                this.SetProperty(ref this._selectedSuggestionCategory, value, () => SelectedSuggestionCategory);
                //Warn the ui categories are changing
                if (_selectedSuggestionCategory.Suggestions != null)
                {
                    // Each category holds its suggestions as plain strings, which are wrapped here
                    // with only Name set. A category without suggestions leaves the previous list
                    // in place.
                    Suggestions = _selectedSuggestionCategory.Suggestions
                   .Select(s => new TtsSuggestion { Name = s }).ToList();
                }
            }
        }

        public TtsSuggestion SelectedSuggestion
        {
            get { return _selectedSuggestion; }
            set
            {
                this.SetProperty(ref this._selectedSuggestion, value, () => SelectedSuggestion);
            }
        }

        public bool DataLoaded { get; private set; }

        public CompositionElementViewModel SpeechItem
        {
            get { return _speechItem; }
            set
            {
                if (value != _speechItem)
                {
                    _speechItem = value;
                    RaisePropertyChanged(() => SpeechItem);
                }
            }
        }

        public bool TriggerSpeechTooLongPrompt
        {
            // Evaluated on demand. SpeechAddItem raises a change for it when an existing element
            // cannot be added.
            get { return SpeechItem != null && !SpeechItem.CanBeAddedToComposition; }
        }

        public bool PlaySpeechItem
        {
            get
            { return _playSpeechItem; }
            set
            {
                if (value != _playSpeechItem)
                {
                    _playSpeechItem = value;
                    if (_playSpeechItem)
                    {
                        if (SpeechItem != null)
                        {
                            // Subscribing just before Play lets OnStopSpeechPreview clear the flag
                            // when playback ends. The handler removes itself on its first call, so
                            // repeated previews do not stack subscriptions.
                            _soundPreviewService.OnDidStopPlayback += OnStopSpeechPreview;
                            _soundPreviewService.Play(SpeechItem);
                        }
                    }
                    else
                    {
                        _soundPreviewService.Stop();
                    }

                    RaisePropertyChanged(() => PlaySpeechItem);
                }
            }
        }

        private void OnStopSpeechPreview(object s, EventArgs e)
        {
            _soundPreviewService.OnDidStopPlayback -= OnStopSpeechPreview;
            // Goes through the setter: the flag changes from true to false, so Stop is called on
            // the service and the change is raised.
            PlaySpeechItem = false;
        }
        #endregion

        //Init:
        public async void Init()
        {
            // Being async void, Init returns to the constructor at the first await, and the lists
            // are assigned later once Get completes.
            await LoadData();
        }

        public async Task LoadData()
        {
            TtsSetupResult = await _ttsRepository.Get();
            // The lists the voice and suggestion pickers show come from the setup.
            Voices = TtsSetupResult.Voices;
            // Assigning through the setters raises notices for each list and for its defaulted
            // selection.
            SuggestionCategories = TtsSetupResult.AllCategories;
        }

        #region Service Tts Request

        private async Task<CompositionElementViewModel> GenerateSpeechItem(bool isTemporary = true)
        {
            // The request is built from the current state. isTemporary defaults to true, but both
            // command handlers pass false.
            TtsRequest request = new TtsRequest { Text = this.Text, SelectedVoice = this.SelectedVoice.Value, Pitch = this.Pitch, Rate = this.Rate, IsTemporary = isTemporary };

            return await GenerateSpeechItem(_ttsRepository, request);
        }

        /// <summary>
        /// Also used by the phone composer for its narration.
        /// </summary>
        public static async Task<CompositionElementViewModel> GenerateSpeechItem(ITtsRepository ttsRepository, TtsRequest request)
        {
            // The repository's Post result is wrapped in a new element view model. The static form
            // lets other callers supply their own repository and request.
            var itemModel = await ttsRepository.Post(request);

            return new CompositionElementViewModel(itemModel);
        }
        #endregion

        #region Commands
        private async void SpeechPreview()
        {
            // The cached element is reused only if it exists and its Title equals the current
            // Text. For example, previewing some text and then changing the pitch leaves
            // SpeechItem null, so this call generates a fresh element.
            if (SpeechItem == null || SpeechItem.Title != Text)
                SpeechItem = await GenerateSpeechItem(false);

            // Acts as a toggle: the first tap starts playback of the element, and a tap while it
            // plays stops it.
            PlaySpeechItem = !PlaySpeechItem;
        }

        private async void SpeechAddItem()
        {
            //Always stop audio preview playback
            PlaySpeechItem = false;

            //Just create a new item if the speech changed or hasn't been created yet.
            if (SpeechItem == null || SpeechItem.Title != Text)
                SpeechItem = await GenerateSpeechItem(false);

            // - add to composer
            if (SpeechItem != null)
            {
                if (SpeechItem.CanBeAddedToComposition)
                {
                    // The start is reset to 0, and the composer receives a new view model built
                    // from the element's API model rather than the cached instance.
                    SpeechItem.StartTime = 0;
                    await _composerService.AddElement(new CompositionElementViewModel(SpeechItem.GetApiModel()));
                    Mvx.Resolve<IMvxMessenger>().Publish(new ToastMessage(this, ToastMessageType.Info, CoreResources.AddedElement));
                }
                else
                {
                    // Nothing is added. The notice makes the view re-read
                    // TriggerSpeechTooLongPrompt, which is true here because the element exists
                    // but cannot be added.
                    RaisePropertyChanged(() => TriggerSpeechTooLongPrompt);
                }
            }
        }

        public ICommand SpeechPreviewCommand
        {
            get
            {
                // A new command object is created on every read of this property.
                return new MvxCommand(SpeechPreview);
            }
        }

        public ICommand SpeechAddItemCommand
        {
            get
            {
                return new MvxCommand(SpeechAddItem);
            }
        }
        #endregion
    }
}
