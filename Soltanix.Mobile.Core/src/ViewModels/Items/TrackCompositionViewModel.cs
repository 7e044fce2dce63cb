/*
 * Wraps a TrackCompositionModel for the composer screen. It builds one TrackViewModel per model
 * track at construction and binds the CE properties straight to the model. Edits made through the
 * track view models reach the model only when GetApiTrackModels runs, which Validate calls first.
 */
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Enumerations;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
	public class TrackCompositionViewModel : BaseModelViewModel<TrackCompositionModel>
	{
		readonly IComposerService _composerService;

		public TrackCompositionViewModel(TrackCompositionModel item, IComposerService composerService) : base(item)
		{
			_composerService = composerService;
			Tracks = new ObservableCollection<TrackViewModel> ();
			foreach (var track in Item.Tracks) {
				Tracks.Add (new TrackViewModel (track, _composerService));
			}
		}

		public double LongestContinuousFreeDuration {
			// Needs at least one track, because Max over an empty sequence throws; with free runs
			// of 4.0 and 7.5 it yields 7.5.
			get { return Tracks.Max (t => t.LongestContinuousFreeDuration); }
		}

		public ICollection<TrackModel> GetApiTrackModels ()
		{
			// The model list is emptied and refilled in the order of Tracks, so the model mirrors
			// the view models and the returned collection is the model's own list.
			Item.Tracks.Clear ();
			foreach (var track in Tracks) {
				Item.Tracks.Add (track.GetApiModel ());
			}
			return Item.Tracks;
		}

		/// <summary>
		/// Runs the model's rule on the current tracks, written back to the model first.
		/// </summary>
		public override bool Validate ()
		{
			GetApiTrackModels ();
			Item.Validate ();
			ValidationResult = Item.ValidationResult;
			return IsValid;
		}

		public void ClearTrack (int trackIndex)
		{
			// Tracks are matched by Layer, not by their position in the collection; an index that
			// matches no layer does nothing.
			var track = Tracks.FirstOrDefault (t => t.Layer == trackIndex);
			if (track != null) {
				track.ClearCommand.Execute (null);
			}
		}

		#region CE Properties

		public string Title {
			get { return Item.Title; }
			// Each of these setters writes through to the model and raises a change notification
			// only when the value actually differs.
			set {
				if (Item.Title == value)
					return;
				Item.Title = value;
				RaisePropertyChanged (() => Title);
			}
		}

		public string Description {
			get { return Item.Description; }
			set {
				if (Item.Description == value)
					return;
				Item.Description = value;
				RaisePropertyChanged (() => Description);
			}
		}

		public PrivacyType Privacy { 
			get { return Item.Privacy; }
			set {
				if (Item.Privacy == value)
					return;
				Item.Privacy = value;
				RaisePropertyChanged (() => Privacy);
			}
		}

		public int TemplateId { 
			get { return Item.TemplateId; }
			set {
				if (Item.TemplateId == value)
					return;
				Item.TemplateId = value;
				RaisePropertyChanged (() => TemplateId);
			}
		}

		#endregion

		public ObservableCollection<TrackViewModel> Tracks { get; private set; }
	}
}
