/*
 * Declares Facebook lookups that return mediathek items: videos, albums, and the images of a given
 * album limited by a count.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core
{
    public interface IFacebookService
    {
        Task<List<IMediathekItem>> GetVideos();

        Task<List<IMediathekItem>> GetAlbums();

        Task<List<IMediathekItem>> GetAlbumImages(IMediathekItem album, int count);
    }
}
