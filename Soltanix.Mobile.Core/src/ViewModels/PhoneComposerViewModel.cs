/*
 * Builds a clip from recorded video files, with an optional background sound and a synthesized
 * speech element, and then either hands it to the upload screen or discards it. Init splits the
 * semicolon-joined paths and keeps a parallel list of filtered paths, one slot per clip. It then
 * calls LoadData, which creates a composition if none exists and fills the phone music list. A
 * messenger subscription selects or clears the sound item, and speech is generated from text,
 * voice, pitch and rate, then reused while those stay the same. Upload adds the video, sound and
 * speech elements to tracks 0, 1 and 2 of the composer service and navigates on; Cancel confirms
 * and deletes the files.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.ViewModels.Mediathek;
using Chance.MvvmCross.Plugins.UserInteraction;
using Soltanix.Mobile.Core.Resources;
using Common.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels
{
	public partial class PhoneComposerViewModel : ShBasePageViewModel
	{
		private readonly ITtsRepository _ttsRepository;
		private readonly ICompositionRepository _compositionRepository;
		private readonly IComposerService _composerService;
		private readonly IMvxFileStore _fileStore;
		private readonly ISettings _settings;
		private readonly IMvxMessenger _messenger;
		private readonly ISoundPreviewService _soundPreviewService;

		/// <summary>
		/// Holds the RefreshSelectedSoundItem subscription; the MvvmCross messenger keeps a
		/// subscription only while its token is referenced.
		/// </summary>
		private MvxSubscriptionToken _token;

		/// <summary>
		/// The voice, text, pitch and rate used for the last speech generation; SpeechPreview and
		/// SpeechAddItem compare the current settings against them to skip a new request.
		/// </summary>
		private VoiceTypes _oldVoiceType;
		private string _oldText;
		private int _oldVoicePitch;
		private int _oldVoiceRate;

		private readonly IMediathekRepository _mediathekRepository;
		private bool _soundSelectorVisible;
		private bool _speechSelectorVisible;
		private bool _internetConnection = true;
		private bool _muteAudioTracks;
		private ContentItemViewModel _soundItem;
		/// <summary>
		/// "None" means no filter: IsFilterApplied compares against it, and Upload sends any name
		/// with no VideoFilterType member as None.
		/// </summary>
		private string _videoFilterEffect = "None";
		private CompositionElementViewModel _speechItem;
		private string _speechText;
		private bool _isSpeechLoading;
		private bool _isSpeechPlaying;
		private int _voicePitch = TtsPresets.TtsPitchDefault;
		private int _voiceRate = TtsPresets.TtsRateDefault;
		private VoiceTypeItem _voice;
		private bool _isPlaying;

		public PhoneComposerViewModel(
			IAnalytics analytics, 
			IComposerService composerService,
			IMvxFileStore fileStore)
			: base(analytics)
		{
			_composerService = composerService;
			_compositionRepository = Mvx.Resolve<ICompositionRepository>();
			_mediathekRepository = Mvx.Resolve<IMediathekRepository>();
			_ttsRepository = Mvx.Resolve<ITtsRepository>();
			_settings = Mvx.Resolve<ISettings>();
			_fileStore = fileStore;
			_messenger = Mvx.Resolve<IMvxMessenger>();
			_soundPreviewService = Mvx.Resolve<ISoundPreviewService>();
			// One selectable item per VoiceTypes member, before unavailable voices are removed
			// below.
			VoiceTypes =
				Enum.GetValues(typeof(VoiceTypes))
					.OfType<VoiceTypes>()
					.Select(p => new VoiceTypeItem
					{
						VoiceType = p
					})
					.ToList();

			// A resource value of "-" marks that voice as unavailable, so it is taken out of the
			// choices.
			if (CoreResources.TtsFemaleValue == "-")
			{
				VoiceTypes.Remove(VoiceTypes.First(v => v.VoiceType == Enumerations.VoiceTypes.Female));
			}
			if (CoreResources.TtsMaleValue == "-")
			{
				VoiceTypes.Remove(VoiceTypes.First(v => v.VoiceType == Enumerations.VoiceTypes.Male));
			}
			// Assigning Voice also sets SpeechVoiceType and clears any speech item.
			Voice = VoiceTypes.FirstOrDefault();

			// Acts as a toggle. If the message names the current sound, that sound is unselected.
			// For example, with item 5 selected, message 5 leaves no sound. Message 7 marks item 5
			// as not added, selects item 7 from PhoneMusic and closes the selector.
			_token = _messenger.SubscribeOnMainThread<RefreshSelectedSoundItem>(m =>
			{
				if (SoundItem != null)
				{
					SoundItem.IsAdded = false;
					if (SoundItem.Id == m.SoundItemId)
					{
						SoundItem = null;
						return;
					}
				}
				SoundItem = PhoneMusic.SingleOrDefault(pm => pm.Id == m.SoundItemId);
				SoundItem.IsAdded = true;
				SoundSelectorVisible = false;
				RaisePropertyChanged(() => HasSound);
			});
		}

		/// <summary>
		/// Called with the navigation parameters. For example, "a.mp4;b.mp4" gives two originals
		/// and FilteredVideoFiles [null, null], where a null slot means that clip has no filtered
		/// version. PhoneMusic must exist before LoadData, which clears and refills it.
		/// </summary>
		public async void Init(string videoFiles, int videoWidth, int videoHeight)
		{
			OriginalVideoFiles = !string.IsNullOrWhiteSpace(videoFiles) 
				? videoFiles.Split(';').ToList() 
				: new List<string>();
			FilteredVideoFiles = new List<string>();
			foreach (var _ in OriginalVideoFiles)
			{
				FilteredVideoFiles.Add(null);
			}
			VideoWidth = videoWidth;
			VideoHeight = videoHeight;
			PhoneMusic = new ObservableCollection<ContentItemViewModel>();
			await LoadData();
			Analytics.TrackPageView(this);
		}

		public bool InternetConnection
		{
			get { return _internetConnection; }
			set { SetProperty(ref _internetConnection, value, () => InternetConnection); }
		}

		public IMediathekRepository MediathekRepository { get { return _mediathekRepository; } }

		public bool SoundSelectorVisible
		{
			get { return _soundSelectorVisible; }
			set
			{
				// Hiding the selector stops any sound preview that is still playing.
				if (value != _soundSelectorVisible)
				{
					_soundSelectorVisible = value;
					if (!_soundSelectorVisible)
					{
						_soundPreviewService.Stop();
					}
					RaisePropertyChanged(() => SoundSelectorVisible);
					Analytics.TrackEvent("phoneComposer", "soundSelector", value ? "show" : "hide");
				}
			}
		}

		public bool SpeechSelectorVisible
		{
			get { return _speechSelectorVisible; }
			set
			{
				if (value != _speechSelectorVisible)
				{
					// Closing the speech selector stops a speech preview in progress.
					if (!value)
					{
						_soundPreviewService.Stop();
					}
					SetProperty(ref _speechSelectorVisible, value, () => SpeechSelectorVisible);
					Analytics.TrackEvent("phoneComposer", "speechSelector", value ? "show" : "hide");
				}
			}
		}

		public string VideoFilterEffect
		{
			get { return _videoFilterEffect; }
			set
			{
				// IsFilterApplied is derived from this value, so it is re-raised on every set.
				SetProperty(ref _videoFilterEffect, value, () => VideoFilterEffect);
				RaisePropertyChanged(() => IsFilterApplied);
			}
		}

		public bool IsPremium
		{
			get { return AccountService.PremiumEnabled; }
		}

		public bool IsFilterApplied
		{
			get
			{
				return _videoFilterEffect != "None";
			}
		}

		public double ClipDuration
		{
			get;
			set;
		}

		public bool HasSound
		{
			get { return null != SoundItem; }
		}

		public bool HasSpeech
		{
			get { return null != SpeechItem; }
		}

		public int VoicePitch
		{
			get { return _voicePitch; }
			set
			{
				// Values outside the TtsPresets range are clamped. For example, anything above
				// TtsPitchMax is stored as TtsPitchMax.
				if (value != _voicePitch)
				{
					_voicePitch = Math.Max(TtsPresets.TtsPitchMin, Math.Min(value, TtsPresets.TtsPitchMax));
					RaisePropertyChanged(() => VoicePitch);
				}
			}
		}

		public int VoiceRate
		{
			get { return _voiceRate; }
			set
			{
				// Clamped the same way as VoicePitch, to TtsRateMin through TtsRateMax.
				if (value != _voiceRate)
				{
					_voiceRate = Math.Max(TtsPresets.TtsRateMin, Math.Min(value, TtsPresets.TtsRateMax));
					RaisePropertyChanged(() => VoiceRate);
				}
			}
		}

		public bool MuteAudioTracks
		{
			get { return _muteAudioTracks; }
			set
			{
				if (value != _muteAudioTracks)
				{
					_muteAudioTracks = value;
					RaisePropertyChanged(() => MuteAudioTracks);
					Analytics.TrackEvent("phoneComposer", "muteVideo", value.ToString());
				}
			}
		}

		public ObservableCollection<ContentItemViewModel> PhoneMusic
		{
			get;
			set;
		}

		public List<string> OriginalVideoFiles
		{
			get;
			set;
		}

		public List<string> FilteredVideoFiles
		{
			get;
			set;
		}

		public int VideoWidth
		{
			get;
			set;
		}

		public int VideoHeight
		{
			get;
			set;
		}

		public ContentItemViewModel SoundItem
		{
			get { return _soundItem; }
			set
			{
				// Compares references; each real change is also tracked with the item's title and
				// its duration rounded to a whole number.
				if (value != _soundItem)
				{
					_soundItem = value;
					RaisePropertyChanged(() => SoundItem);
					RaisePropertyChanged(() => HasSound);
					Analytics.TrackEvent("phoneComposer", "soundItem", value == null ? string.Empty : value.Title,
						value == null ? 0L : (long)Math.Round(value.Duration));
				}
			}
		}

		public CompositionElementViewModel SpeechItem
		{
			get { return _speechItem; }
			set
			{
				if (_speechItem == value)
				{
					return;
				}
				// Moves the PropertyChanged handler from the old item to the new one, so only the
				// current item's buffering state reaches IsSpeechLoading.
				if (_speechItem != null)
				{
					_speechItem.PropertyChanged -= SpeechItemPropertyChanged;
				}
				_speechItem = value;
				if (_speechItem != null)
				{
					_speechItem.PropertyChanged += SpeechItemPropertyChanged;
				}
				RaisePropertyChanged(() => SpeechItem);
				RaisePropertyChanged(() => HasSpeech);
				Analytics.TrackEvent("phoneComposer", "speechItem", value == null ? string.Empty : value.Title,
					value == null ? 0L : (long)Math.Round(value.Duration));
			}
		}

		public void SpeechItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A buffering change of the speech item changes the IsSpeechLoading getter, and with
			// it AllowSpeechControls.
			if (e.PropertyName == "IsBuffering")
			{
				RaisePropertyChanged(() => IsSpeechLoading);
				RaisePropertyChanged(() => AllowSpeechControls);
			}
		}

		public string SpeechText
		{
			get { return _speechText; }
			set
			{
				// Any change of text discards the generated speech item, since it no longer
				// matches the text. Setting the same text still raises the notifications.
				var raiseSpeechItem = _speechText != value;
				_speechText = value;
				if (raiseSpeechItem)
				{
					SpeechItem = null;
				}
				RaisePropertyChanged(() => SpeechText);
				RaisePropertyChanged(() => HasSpeech);
				RaisePropertyChanged(() => AllowSpeechControls);
			}
		}

		public bool IsSpeechLoading
		{
			// True while the flag is set or while the current speech item is buffering.
			get { return _isSpeechLoading || (SpeechItem != null && SpeechItem.IsBuffering); }
			set
			{
				if (value == _isSpeechLoading)
				{
					return;
				}
				_isSpeechLoading = value;
				RaisePropertyChanged(() => IsSpeechLoading);
				RaisePropertyChanged(() => AllowSpeechControls);
			}
		}

		private bool IsSpeechPlaying
		{
			get { return _isSpeechPlaying; }
			set
			{
				if (value != _isSpeechPlaying)
				{
					_isSpeechPlaying = value;
					RaisePropertyChanged(() => IsSpeechPlaying);
					RaisePropertyChanged(() => AllowSpeechControls);
				}
			}
		}

		public bool AllowSpeechControls
		{
			// Preview and add are allowed only when nothing is loading or playing and there is
			// text to speak.
			get { return !IsSpeechLoading && !IsSpeechPlaying && !string.IsNullOrEmpty(SpeechText); }
		}

		public List<VoiceTypeItem> VoiceTypes { get; private set; }

		public int SpeechVoiceType
		{
			get
			{
				return (int)Voice.VoiceType;
			}
			set
			{
				// With a single voice left, any value selects it. Otherwise the voice is matched
				// by numeric value, giving null when none matches. Only _voice is written here;
				// Voice is not raised.
				if (VoiceTypes.Count == 1)
				{
					_voice = VoiceTypes.First();
				}
				else
				{
					_voice = VoiceTypes.FirstOrDefault(v => Convert.ToInt32(v.VoiceType) == value);
				}
				RaisePropertyChanged(() => SpeechVoiceType);
			}
		}

		public VoiceTypeItem Voice
		{
			get { return _voice; }
			set
			{
				// A new voice makes the current speech item obsolete, so it is cleared.
				SpeechVoiceType = (int)value.VoiceType;
				SpeechItem = null;
				SetProperty(ref _voice, value, () => Voice);
			}
		}

		public bool IsPlaying
		{
			get { return _isPlaying; }
			set { SetProperty(ref _isPlaying, value, () => IsPlaying); }
		}

		private void PlayPause()
		{
			IsPlaying = !IsPlaying;
		}

		private void ToggleMediathek()
		{
			// Closes the speech selector first. An open sound selector is then closed; otherwise
			// it opens when no sound is chosen, or the chosen sound is removed.
			SpeechSelectorVisible = false;
			if (SoundSelectorVisible)
			{
				SoundSelectorVisible = false;
				return;
			}

			if (SoundItem == null)
			{
				SoundSelectorVisible = true;
			}
			else
			{
				SoundItem.IsAdded = false;
				SoundItem = null;
			}
		}

		private async Task GenerateSpeechItem(bool isTemporary = true)
		{
			// The server's voice for the chosen voice type is the value its resource gives.
			var voice = int.Parse(Voice.VoiceType == Enumerations.VoiceTypes.Female ? CoreResources.TtsFemaleValue : CoreResources.TtsMaleValue);
			// isTemporary is true for a preview and false when the speech is added to the
			// composition.
			var request = new TtsRequest { Text = SpeechText, SelectedVoice = voice, Pitch = VoicePitch, Rate = VoiceRate, IsTemporary = isTemporary };
			SpeechItem = await TtsViewModel.GenerateSpeechItem(_ttsRepository, request);
		}

		private void ToggleSpeechModal()
		{
			// When speech exists, it is removed and the text cleared, and an open selector is also
			// closed. When there is no speech, the selector is toggled.
			SoundSelectorVisible = false;
			if (SpeechItem != null && SpeechSelectorVisible)
			{
				SpeechItem = null;
				SpeechText = string.Empty;
				SpeechSelectorVisible = false;
			}
			else if (SpeechItem != null && !SpeechSelectorVisible)
			{
				SpeechItem = null;
				SpeechText = string.Empty;
			}
			else
			{
				SpeechSelectorVisible = !SpeechSelectorVisible;
			}
			RaisePropertyChanged(() => HasSpeech);
		}

		public async void SpeechPreview()
		{
			// The cached item is reused only if all four settings match the last generation. After
			// a failed generation SpeechItem is null, so the next call generates again.
			if (SpeechItem != null && _oldText == SpeechText
				&& _oldVoiceType == Voice.VoiceType
				&& _oldVoicePitch == VoicePitch
				&& _oldVoiceRate == VoiceRate)
			{
				// do not refetch synthesized speech, if settings stay unchanged
			}
			else
			{
				await GenerateSpeechItem();
			}

			// The settings are recorded after generation, so the next call compares against what
			// was just requested.
			_oldVoiceType = Voice.VoiceType;
			_oldText = SpeechText;
			_oldVoicePitch = VoicePitch;
			_oldVoiceRate = VoiceRate;

			if (SpeechItem != null)
			{
				IsSpeechPlaying = true;
				// Subscribes for this playback only; OnStopSpeechPreview removes itself, so
				// handlers do not pile up over repeated previews.
				_soundPreviewService.OnDidStopPlayback += OnStopSpeechPreview;
				_soundPreviewService.Play(SpeechItem);
			}
		}

		private void OnStopSpeechPreview(object s, EventArgs e)
		{
			// Re-enables the speech controls once the preview ends.
			IsSpeechPlaying = false;
			_soundPreviewService.OnDidStopPlayback -= OnStopSpeechPreview;
		}

		private async void SpeechAddItem()
		{
			// With unchanged settings, an item generated earlier by a preview is reused as is.
			if (SpeechItem != null && _oldText == SpeechText
				&& _oldVoiceType == Voice.VoiceType
				&& _oldVoicePitch == VoicePitch
				&& _oldVoiceRate == VoiceRate)
			{
				// do not refetch synthesized speech, if settings stay unchanged
			}
			else
			{
				await GenerateSpeechItem(false);
			}
			_oldVoiceType = Voice.VoiceType;
			_oldText = SpeechText;
			_oldVoicePitch = VoicePitch;
			_oldVoiceRate = VoiceRate;

			SpeechSelectorVisible = false;
			if (SpeechItem != null)
			{
				// The added speech starts at the beginning of the composition.
				SpeechItem.StartTime = 0f;
			}
		}

		private void ToggleMuteAudioTracks()
		{
			MuteAudioTracks = !MuteAudioTracks;
		}

		private async void Upload()
		{
			// For each clip, takes the filtered file if there is one, else the original. Example:
			// originals [a, b] and filtered [null, bf] give [a, bf]. The union minus the chosen
			// files leaves [b, null], so b is deleted and null is skipped.
			var chosenFiles = OriginalVideoFiles.Zip(FilteredVideoFiles, (original, filtered) => filtered ?? original)
				.ToList();
			var leftoverFiles = OriginalVideoFiles.Union(FilteredVideoFiles).Except(chosenFiles).ToList();
			foreach (var file in leftoverFiles)
			{
				if (!string.IsNullOrWhiteSpace(file))
				{
					_fileStore.DeleteFile(file);
				}
			}
			// Each clip that goes to the upload is a video element of the first track; the upload
			// fills these elements with the uploaded files, in order.
			foreach (var file in chosenFiles)
			{
				// Adds one video element per chosen file to track 0, titled with the file name
				// without extension.
				await _composerService.AddElement(new ContentItem { MediaType = MediaType.Video, Title = System.IO.Path.GetFileNameWithoutExtension(file) }, MediaPool.Private, 0);
			}
			// The background sound goes on track 1 from the media center pool, and speech on track
			// 2.
			if (SoundItem != null)
			{
				await _composerService.AddElement(
					SoundItem.ApiItem, 
					MediaPool.MediaCenter,
					1);
			}
			if (SpeechItem != null)
			{
				await _composerService.AddElement(SpeechItem, 2);
			}

			// The filter name is matched to a VideoFilterType member, ignoring case; a preview-only
			// effect of the view (such as "autofix") has no member and is sent as None.
			VideoFilterType filter;
			_composerService.VideoFilterEffect = Enum.TryParse(VideoFilterEffect, true, out filter) ? filter : VideoFilterType.None;

			// The chosen paths are passed on joined with ";", the same format Init splits.
			ShowViewModel<UploadShakeViewModel>(new
			{
				videoFiles = string.Join(";", chosenFiles),
				muteAudioTracksOfVideos = MuteAudioTracks,
			});
		}

		private async void Cancel()
		{
			// The first cancel only closes an open selector; the confirmation is asked on a later
			// cancel.
			if (SoundSelectorVisible || SpeechSelectorVisible)
			{
				SoundSelectorVisible = false;
				SpeechSelectorVisible = false;
				return;
			}

			var interaction = Mvx.Resolve<IUserInteraction>();
			var confirmed = await interaction.ConfirmAsync(CoreResources.CancelForShure, string.Empty, CoreResources.Yes, CoreResources.No);
			if (!confirmed)
			{
				return;
			}

			var chosenFiles = OriginalVideoFiles.Zip(FilteredVideoFiles, (original, filtered) => filtered ?? original)
				.ToList();
			// The paths outside the chosen set and the chosen file of each clip are all deleted,
			// as the composition is given up.
			var leftoverFiles = OriginalVideoFiles.Union(FilteredVideoFiles).Except(chosenFiles).ToList();
			// The union covers every distinct path, original or filtered, so all recorded files
			// are removed.
			foreach (var file in leftoverFiles.Union(chosenFiles))
			{
				if (!string.IsNullOrWhiteSpace(file))
				{
					_fileStore.DeleteFile(file);
				}
			}
			ShowViewModel<MainViewModel>();
		}

		public override async Task LoadData()
		{
			IsLoading = true;
			// The composition is created only when none exists, so the current one is kept on a
			// reload.
			if (_composerService.CurrentComposition == null)
			{
				await _composerService.Create();
			}
			// The music list is limited by the maximum clip duration for the account's premium
			// state.
			var phoneMusic = await _mediathekRepository.GetPhoneMusic(_settings.MaxClipDuration(AccountService.PremiumEnabled), true);
			PhoneMusic.Clear();
			foreach (var item in phoneMusic)
			{
				PhoneMusic.Add(new ContentItemViewModel(item, _composerService, _settings));
			}

			IsLoading = false;
			DataLoaded = true;
			// These derived values depend on the account and the loaded data, so they are
			// re-raised once loading ends.
			RaisePropertyChanged(() => IsPremium);
			RaisePropertyChanged(() => PhoneMusic);
			RaisePropertyChanged(() => AllowSpeechControls);
			RaisePropertyChanged(() => IsFilterApplied);
		}

		/// <summary>
		/// Each getter builds a new command object every time it is read.
		/// </summary>
		public ICommand PlayPauseCommand { get { return new MvxCommand(PlayPause); } }
		public ICommand ToggleMediathekCommand { get { return new MvxCommand(ToggleMediathek); } }
		public ICommand ToggleSpeechModalCommand { get { return new MvxCommand(ToggleSpeechModal); } }
		public ICommand SpeechPreviewCommand { get { return new MvxCommand(SpeechPreview); } }
		public ICommand SpeechAddItemCommand { get { return new MvxCommand(SpeechAddItem); } }
		public ICommand MuteAudioTracksCommand { get { return new MvxCommand(ToggleMuteAudioTracks); } }
		public ICommand UploadCommand { get { return new MvxCommand(Upload); } }
		public ICommand CancelCommand { get { return new MvxCommand(Cancel); } }
	}
}
