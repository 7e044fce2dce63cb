/*
 * Checks only the profile's first name: it must be non-empty and at least two characters long, so
 * "A" fails, and both rules report the same message.
 */
using FluentValidation;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Core.ViewModels.Validation
{
    public class ProfileViewModelValidator : AbstractValidator<ProfileViewModel>
    {
        public ProfileViewModelValidator()
        {
            RuleFor(vm => vm.FirstName).NotEmpty().WithMessage(CoreResources.ErrorFirstName)
                .Length(2, int.MaxValue).WithMessage(CoreResources.ErrorFirstName);
        }
    }
}
