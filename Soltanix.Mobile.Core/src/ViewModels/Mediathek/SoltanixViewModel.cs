/*
 * Lists the media center's content from IMediathekRepository, filtered by media type, search term
 * and the HD and free flags. Each entry is wrapped in a ContentItemViewModel for display. Of the
 * sources here, it is the only one that turns search on and the only one that offers Speech. It
 * also owns a TtsViewModel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Platform;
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
    #region Das Portal

    public class SoltanixViewModel : BaseMediathekViewModel
    {
        private readonly IMediathekRepository _mediathekRepository;
        private readonly ITtsRepository _ttsRepository;

        public SoltanixViewModel(IMediathekRepository mediathekRepository)
            : base()
        {
            this._mediathekRepository = mediathekRepository;
            this.SupportedMediaTypes = new List<MediaType> { MediaType.Video, MediaType.Picture, MediaType.Music, MediaType.Sound, MediaType.Speech };
            this.Caption = CoreResources.MediathekSource_Soltanix;
            this.SupportsSearch = true;
            this.MediaPool = MediaPool.MediaCenter;
            // Video, the first listed type, is set on the field so construction starts no load.
            this._activeMediaType = this.SupportedMediaTypes.First();

            this._ttsRepository = Mvx.Resolve<ITtsRepository>();
            this.TtsViewModel = new TtsViewModel();
        }

        public override async Task LoadData()
        {
            // Select is lazy: the item view models, and the services resolved for them, are built
            // in the loop below, after the list is cleared. The open folder is not part of the
            // query.
            var result = (await this._mediathekRepository.GetContent(this.MediaPool, this.ActiveMediaType, this.SearchTerm, this.HdOnly, this.FreeOnly))
                .Select(c => new ContentItemViewModel(c, Mvx.Resolve<IComposerService>(), Mvx.Resolve<ISettings>()));
            // The new list replaces what an earlier load (another type or search) showed.
            this.ContentItems.Clear();

            foreach (var i in result)
            {
                this.ContentItems.Add(i);
            }
        }

        private readonly bool Verbose;

        public TtsViewModel TtsViewModel { get; private set; }
    }

    #endregion Das Portal
}
