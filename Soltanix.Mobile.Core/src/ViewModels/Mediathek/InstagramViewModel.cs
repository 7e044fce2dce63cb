/*
 * Lists Instagram items of the chosen media type through IInstagramService into ContentItems. The
 * open folder, the search term and the filters are not passed on.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Common.Core.ViewModels;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    #region Instagram

    public class InstagramViewModel : BaseMediathekViewModel
    {
        private IInstagramService _instagramService;

        public InstagramViewModel()
        {
            _instagramService = Mvx.Resolve<IInstagramService>();
            this.SupportedMediaTypes = new List<MediaType> { MediaType.Video, MediaType.Picture };
            this.Caption = CoreResources.MediathekSource_Instagram;
            this.MediaPool = MediaPool.Instagram;
            // Writing the field skips the setter, so building the object starts no load.
            this._activeMediaType = MediaType.Video;
        }

        public override async Task LoadData()
        {
            // Only the media type reaches the service.
            var links = await _instagramService.GetItems(this._activeMediaType);
            // The earlier list stays visible until the service call returns, and is then replaced
            // in full.
            this.ContentItems.Clear();

            foreach (var i in links)
            {
                this.ContentItems.Add(i);
            }
        }
    }

    #endregion Instagram
}
