/*
 * Lists the Private media pool from IMediathekRepository for four media types, without Speech. It
 * uses the same query and wrapping as the media center source but leaves search turned off.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Common.Core.ViewModels;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    #region Uploads

    public class UploadsViewModel : BaseMediathekViewModel
    {
        private readonly IMediathekRepository _mediathekRepository;

        public UploadsViewModel(IMediathekRepository mediathekRepository)
            : base()
        {
            this._mediathekRepository = mediathekRepository;
            this.SupportedMediaTypes = new List<MediaType> { MediaType.Video, MediaType.Picture, MediaType.Music, MediaType.Sound };
            this.Caption = CoreResources.MediathekSource_Uploads;
            this.MediaPool = MediaPool.Private;
            // Unlike the other sources, this goes through the setter. Because DataLoaded is false,
            // Video is chosen and LoadData starts here, so the repository and the type list must
            // be assigned first.
            this.ActiveMediaType = this.SupportedMediaTypes.First();
        }

        public override async Task LoadData()
        {
            // Select is deferred, so the item view models are created in the loop after Clear.
            var result = (await this._mediathekRepository.GetContent(this.MediaPool, this.ActiveMediaType, this.SearchTerm, this.HdOnly, this.FreeOnly))
                .Select(c => new ContentItemViewModel(c, Mvx.Resolve<IComposerService>(), Mvx.Resolve<ISettings>()));
            // The new list replaces what an earlier load (another type or search) showed.
            this.ContentItems.Clear();

            foreach (var i in result)
            {
                this.ContentItems.Add(i);
            }
        }
    }

    #endregion Uploads
}
