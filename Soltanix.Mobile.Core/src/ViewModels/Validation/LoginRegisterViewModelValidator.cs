/*
 * Checks the combined login and register form. The email and password rules apply in both states,
 * but the username and EULA rules apply only when ActiveState is Register.
 */
using System;
using FluentValidation;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels.Validation
{
    public class LoginRegisterViewModelValidator : AbstractValidator<LoginRegisterViewModel>
	{
        public LoginRegisterViewModelValidator()
		{
			RuleFor(vm => vm.Email)
				.NotEmpty()
				.WithMessage(CoreResources.EmailNotValid)
				.EmailAddress()
				.WithMessage(CoreResources.EmailNotValid);

			// Both checks use the same message, so a blank password and a 7-character one give the
			// same error.
			RuleFor(vm => vm.Password)
				.NotEmpty()
				.WithMessage(CoreResources.ErrorPasswordTooShort)
				.Length(8, Int32.MaxValue)
				.WithMessage(CoreResources.ErrorPasswordTooShort);

			// By default, When covers both NotEmpty and Length, so a one-letter username fails
			// only in Register state.
			RuleFor(vm => vm.Username)
				.NotEmpty()
				.WithMessage(CoreResources.ErrorUsernameTooShort)
				.Length(2, Int32.MaxValue)
				.WithMessage(CoreResources.ErrorUsernameTooShort)
				.When(vm => vm.ActiveState == LoginRegisterState.Register);

			// Equal(true) fails when the value is false, so an unchecked box gives ErrorTerms.
			RuleFor(vm => vm.EulaAccepted)
				.Equal(true)
				.WithMessage(CoreResources.ErrorTerms)
				.When(vm => vm.ActiveState == LoginRegisterState.Register);
		}
	}
}
