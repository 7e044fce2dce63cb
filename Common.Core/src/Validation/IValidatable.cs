/*
 * Validation contract with a validity flag, FluentValidation result and Validate method.
 */
using FluentValidation;
using FluentValidation.Results;

namespace Common.Core.Validation
{
    public interface IValidatable
    {
        bool IsValid { get; }
        ValidationResult ValidationResult { get; }
        bool Validate();
    }
}
