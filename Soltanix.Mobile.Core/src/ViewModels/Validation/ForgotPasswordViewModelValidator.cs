/*
 * Requires a non-empty, well-formed email on the forgot-password form.
 */
using FluentValidation;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels.Validation
{
    public class ForgotPasswordViewModelValidator : AbstractValidator<ForgotPasswordViewModel>
    {
        public ForgotPasswordViewModelValidator()
        {
            // Both checks use the same message, so an empty or malformed address shows the same
            // error.
            RuleFor(vm => vm.Email)
                .NotEmpty()
                .WithMessage(CoreResources.EmailNotValid)
                .EmailAddress()
                .WithMessage(CoreResources.EmailNotValid);
        }
    }
}
