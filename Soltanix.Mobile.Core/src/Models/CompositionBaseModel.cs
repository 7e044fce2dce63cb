/*
 * Abstract base for composition models, built on BaseModel, holding the data that every kind of
 * composition shares: owner, metadata, status, links and privacy. Subclasses add editing and track
 * data.
 */
using System.Collections.Generic;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Models
{
	public abstract class CompositionBaseModel : BaseModel
	{
		protected CompositionBaseModel()
		{
			
		}

		public int Id { get; set; }

		public AspectRatio AspectRatio { get; set; }

		public User User { get; set; }

		public string Title { get; set; }

		public double Duration { get; set; }

		public string Description { get; set; }

		public CompositionStatus CompositionStatus { get; set; }

		public System.DateTime? CreationDate { get; set; }

		/// <summary>
		/// The constructor does not create this collection, so it stays null until assigned.
		/// </summary>
		public ICollection<LinkModel> Links { get; set; }

		public ApiConsumer ComposerApp { get; set; }

		public PrivacyType Privacy { get; set; }

		public PrivacyType EditPrivacy { get; set; }
	}
}
