/*
 * Sets the FluentValidation rules for the account settings form. The email format is checked every
 * time. The password rules (new password at least 8 characters and different from the old one, old
 * password at least 8 characters, confirmation matching the new one) run only when a new Password
 * is typed, so a blank one skips them.
 */
using System;
using FluentValidation;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Core.ViewModels.Validation
{
    public class AccountViewModelValidator : AbstractValidator<AccountViewModel>
	{
		public AccountViewModelValidator()
		{
			// There is no NotEmpty here, so only the format is checked, and a null Email passes.
			RuleFor(vm => vm.Email).EmailAddress();

			RuleFor(vm => vm.Password)
				.Length(8, Int32.MaxValue)
				.When(vm => !string.IsNullOrWhiteSpace(vm.Password));

			// Password without original password
			RuleFor(vm => vm.Password)
				.NotEqual(vm => vm.PasswordOld)
				.When(vm => !string.IsNullOrWhiteSpace(vm.Password));
			// Original password
			RuleFor(vm => vm.PasswordOld)
				.Length(8, Int32.MaxValue)
				.When(vm => !string.IsNullOrWhiteSpace(vm.Password));

			RuleFor(vm => vm.PasswordCheck)
				.Equal(vm => vm.Password)
				.When(vm => !string.IsNullOrWhiteSpace(vm.Password));
		}
	}
}
