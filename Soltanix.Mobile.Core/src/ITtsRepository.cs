/*
 * Declares the text-to-speech contracts: an item with an id, a language and a name, and a
 * repository that loads setup data and posts a request for a composition element.
 */
using System.Threading.Tasks;

using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core
{
    public interface ITtsItem
    {
        int Id { get; set; }
        string Language { get; set; }
        string Name { get; set; }
    }

    public interface ITtsRepository
    {
        Task<TtsSetupResult> Get();
        Task<CompositionElementModel> Post(TtsRequest req);
    }
}
