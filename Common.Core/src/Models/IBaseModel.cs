/*
 * Validatable model contract adding an integer Id, required by IRepository.
 */
using Common.Core.Validation;

namespace Common.Core.Models
{
    public interface IBaseModel : IValidatable
    {
        int Id { get; set; }
    }
}
