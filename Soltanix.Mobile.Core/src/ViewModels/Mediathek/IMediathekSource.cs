/*
 * Describes a media library source that loads through ILoadData and raises property changes. It
 * exposes items, folder navigation, search, and free or HD filters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Windows.Input;

namespace Soltanix.Mobile.Core.ViewModels.Mediathek
{
    public interface IMediathekSource : ILoadData, INotifyPropertyChanged
    {
        string Caption { get; }
        IList<MediaType> SupportedMediaTypes { get; }
        /// <summary>
        /// Settable, so a bound view can switch types; SupportedMediaTypes lists those on offer.
        /// </summary>
        MediaType ActiveMediaType { get; set; }
        bool IsSubfolder { get; }
        /// <summary>
        /// Opening takes a folder item, while closing goes through a command; IsSubfolder reports
        /// whether a folder is open.
        /// </summary>
        Task OpenFolder(IMediathekItem folder);
        ICommand CloseCurrentFolderCommand { get; }
        MediaPool MediaPool { get; }
        ObservableCollection<IMediathekItem> ContentItems { get; }
        TtsSetupResult TtsSetupResult { get; }
        bool SupportsSearch { get; }
        /// <summary>
        /// SearchTerm and both filters are settable for binding. SupportsSearch tells whether
        /// search applies.
        /// </summary>
        string SearchTerm { get; set; }
        bool FreeOnly { get; set; }
        bool HdOnly { get; set; }
        bool IsLoading { get; }
    }
}
