/*
 * Requires a composer title of 1 to 250 characters and allows a description of at most 1000
 * characters.
 */
using FluentValidation;

namespace Soltanix.Mobile.Core.ViewModels.Validation
{
    public class ComposerViewModelValidator : AbstractValidator<ComposerViewModel>
    {
        public ComposerViewModelValidator()
        {
            RuleFor(vm => vm.Title).NotEmpty().Length(1, 250);
            RuleFor(vm => vm.Description).Length(0, 1000);
        }
    }
}
