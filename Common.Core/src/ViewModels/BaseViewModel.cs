using System;
using System.Linq.Expressions;
using Common.Core.Utils;
using Common.Core.Validation;
using Cirrious.MvvmCross.ViewModels;
using FluentValidation;
using FluentValidation.Results;

namespace Common.Core.ViewModels
{
	/// <summary>
	/// Base of every view model: loading state, and validation through the Validator that a
	/// subclass assigns.
	/// </summary>
	public abstract class BaseViewModel : MvxViewModel, IValidatable, ILoadingState
	{
		private bool _isLoading;

		public bool IsLoading
		{
			get { return _isLoading; }
			set { SetProperty(ref _isLoading, value, () => IsLoading); }
		}

		public IValidator Validator { get; set; }

		public ValidationResult ValidationResult { get; set; }

		/// <summary>
		/// Valid until a validation has failed.
		/// </summary>
		public bool IsValid
		{
			get { return ValidationResult == null || ValidationResult.IsValid; }
		}

		/// <summary>
		/// Without a validator the last result stands.
		/// </summary>
		public virtual bool Validate()
		{
			if (Validator != null)
			{
				ValidationResult = Validator.Validate(new ValidationContext<object>(this));
				RaisePropertyChanged(() => ValidationResult);
				RaisePropertyChanged(() => IsValid);
			}

			return IsValid;
		}

		protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> property, Action changed = null)
		{
			if (Equals(storage, value))
				return false;

			storage = value;
			RaisePropertyChanged(property);
			if (changed != null)
				changed();
			return true;
		}
	}
}
