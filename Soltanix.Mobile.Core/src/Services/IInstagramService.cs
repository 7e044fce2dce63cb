/*
 * Declares one asynchronous query returning mediathek items of a requested media type.
 */
using System.Threading.Tasks;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Collections.Generic;
using Soltanix.Mobile.Core.ViewModels.Mediathek;
using Soltanix.Mobile.Core.Enumerations;

namespace Soltanix.Mobile.Core.Services
{
    public interface IInstagramService
    {
        Task<List<IMediathekItem>> GetItems(MediaType mediaType);
    }
}
