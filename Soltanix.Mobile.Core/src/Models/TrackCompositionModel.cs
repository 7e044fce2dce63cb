/*
 * Concrete composition made of tracks of media elements. Its constructor starts with no tracks and
 * follower privacy, and Validate extends the base checks.
 */
using System.Collections.Generic;
using System.Linq;
using FluentValidation.Results;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
	public class TrackCompositionModel : CompositionEditModel
	{
		public TrackCompositionModel()
		{
			Tracks = new List<TrackModel>();

			Privacy = PrivacyType.Follower;
		}

		public bool IsMyComposition { get; set; }

		public int TemplateId { get; set; }

		public bool IsTemplate { get; set; }

		public ICollection<TrackModel> Tracks { get; set; }

		public override bool Validate()
		{
			// Each run starts afresh, so an error of an earlier run does not stay.
			ValidationResult = null;
			base.Validate();

			// Looks through the elements of all tracks together. For example, two tracks that hold
			// no picture or video elements, or no elements at all, add one failure keyed "Tracks".
			// The result object is created here if base validation left none.
			if (!(Tracks.SelectMany(t => t.Elements).Any(e => e.MediaType == MediaType.Picture || e.MediaType == MediaType.Video)))
			{
				(ValidationResult ?? (ValidationResult = new ValidationResult())).Errors.Add(new ValidationFailure("Tracks", Resources.CoreResources.TrackCompositionNoPictureOrVideo));
			}

			return IsValid;
		}
	}
}
