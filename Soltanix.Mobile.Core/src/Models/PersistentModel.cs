using System;
using FluentValidation;

namespace Soltanix.Mobile.Core.Models
{
	/// <summary>
	/// All data models which are persisted derive from this class.
	/// </summary>
	public abstract class PersistentModel : BaseModel, IBaseModel
	{
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		protected PersistentModel()
			: base() { }

		public int Id { get; set; }

        public DateTime? CreationDate { get; set; }

        public DateTime? ChangeDate { get; set; }
	}
}
