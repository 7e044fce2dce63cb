/*
 * Requires an upload title: an empty one reports the no-title message, and one over 250
 * characters, such as 251, reports the too-long message.
 */
using FluentValidation;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels.Validation
{
    public class UploadShakeViewModelValidator : AbstractValidator<UploadShakeViewModel>
    {
        public UploadShakeViewModelValidator()
        {
            RuleFor(vm => vm.Title).NotEmpty().WithMessage(CoreResources.ErrorNoTitle)
                .Length(1, 250).WithMessage(CoreResources.ErrorTitleTooLong);
        }
    }
}
