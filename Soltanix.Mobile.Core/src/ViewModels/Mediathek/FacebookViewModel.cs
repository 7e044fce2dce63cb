/*
 * Lists Facebook videos, albums or the pictures of an opened album through IFacebookService and
 * copies the result into the shared ContentItems list. The search term and the free and HD filters
 * are not used here.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Core.ViewModels;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    #region Facebook

    public class FacebookViewModel : BaseMediathekViewModel
    {
        private IFacebookService _facebookService;

        public FacebookViewModel()
        {
            _facebookService = Mvx.Resolve<IFacebookService>();
            this.SupportedMediaTypes = new List<MediaType> { MediaType.Video, MediaType.Picture };
            this.Caption = CoreResources.MediathekSource_Facebook;
            this.MediaPool = MediaPool.Facebook;
            // Set on the field, not the property, so no load starts while the object is built.
            this._activeMediaType = MediaType.Picture;
        }

        public override async Task LoadData()
        {
            // Videos, or the albums; an opened album lists its pictures (as many as it holds).
            var links = this._activeMediaType == MediaType.Video
                ? await _facebookService.GetVideos()
                : this._activeFolderItem != null
                ? await _facebookService.GetAlbumImages(this._activeFolderItem, (int)this._activeFolderItem.Duration)
                : await _facebookService.GetAlbums();
            // Cleared only after the fetch returns, so the old items stay shown while it runs. Any
            // type other than Video takes the album branch.
            this.ContentItems.Clear();

            foreach (var i in links)
            {
                this.ContentItems.Add(i);
            }
        }
    }

    #endregion Facebook
}
