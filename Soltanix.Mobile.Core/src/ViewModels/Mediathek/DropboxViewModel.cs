/*
 * Describes the Dropbox source, which offers videos and pictures but loads nothing. Its
 * ContentItems list therefore stays as the base constructor left it, empty.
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
    #region Dropbox

    public class DropboxViewModel : BaseMediathekViewModel
    {
        public DropboxViewModel()
        {
            this.SupportedMediaTypes = new List<MediaType> { MediaType.Video, MediaType.Picture };
            this.Caption = CoreResources.MediathekSource_Dropbox;
            this.MediaPool = MediaPool.Dropbox;
        }

        public override Task LoadData()
        {
            // Completes at once, so type, folder and filter changes that call this leave the list
            // unchanged.
            return Task.FromResult(0);
        }
    }

    #endregion Dropbox
}
