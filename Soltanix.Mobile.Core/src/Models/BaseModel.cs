using Common.Core.Validation;
using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;

namespace Soltanix.Mobile.Core.Models
{
	/// <summary>
	/// All data models derive from this class.
	/// </summary>
	public abstract class BaseModel : IValidatable
	{
		protected readonly IValidator<BaseModel> Validator;

		/// <summary>
		/// A null validator makes every instance count as valid.
		/// </summary>
		protected BaseModel(IValidator<BaseModel> validator) 
        { 
            Validator = validator; 
        }
		
		protected BaseModel() : this(null) { }
		
		/// <summary>
		/// Determines whether the current instance is valid.
		/// </summary>
		[JsonIgnore]
		public bool IsValid { get { return ValidationResult == null || ValidationResult.IsValid; } }

		/// <summary>
		/// The validation result of the last Validate() call.
		/// </summary>
		[JsonIgnore]
		public virtual ValidationResult ValidationResult { get; protected set; }

		/// <summary>
		/// Validates the current instance.
		/// </summary>
		/// <returns>True if validation succeeded.</returns>
		public virtual bool Validate()
		{
			// Without a validator, ValidationResult is left as it was and the earlier result still
			// decides.
			if (Validator != null)
			{
				ValidationResult = Validator.Validate(this);
			}
			
			return IsValid;
		}
	}
}
