/*
 * Shows the picture elements of a copied track composition and offers a command that opens the
 * upload page. Init stores the item id and awaits LoadData, and only then tracks the page view.
 * LoadData asks the composer service to copy that id. When a copy comes back, it flattens every
 * track's elements into Images. When the copy is null, TrackComposition and Images keep their
 * earlier values.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Threading.Tasks;
using Common.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class WizardImageChooserViewModel
        : ShBasePageViewModel
    {
        #region Constructors and Destructor

        public WizardImageChooserViewModel(IAnalytics analytics)
            : base(analytics)
        {
            // Resolved from the MvvmCross container instead of injected, so IComposerService must
            // be registered before this view model is constructed.
            _composerService = Mvx.Resolve<IComposerService>();
        }

        #endregion Constructors and Destructor

        public int ItemId { get; private set; }

        public bool InternetConnection
        {
            get { return _internetConnection; }
            set { SetProperty(ref _internetConnection, value); }
        }

        public TrackCompositionViewModel TrackComposition
        {
            get { return _trackComposition; }
            set { SetProperty(ref _trackComposition, value); }
        }

        public ObservableCollection<CompositionElementViewModel> Images
        {
            get; private set;
        }

        public async Task Init(int id)
        {
            ItemId = id;
            await LoadData();

            Analytics.TrackPageView(this);
        }


        public override async Task LoadData()
        {
            TrackCompositionViewModel compositionViewModel = await _composerService.Copy(ItemId);

            if (compositionViewModel != null)
            {
                TrackComposition = compositionViewModel;
                // Elements keep track order, then element order within each track, and only those
                // with MediaType.Picture remain.
                IEnumerable<CompositionElementViewModel> images =
                    TrackComposition.Tracks.SelectMany(t => t.Elements)
                                    .Where(e => e.MediaType == MediaType.Picture);
                // Raised, so a view bound before this assignment sees the new collection.
                Images = new ObservableCollection<CompositionElementViewModel>(images);
                RaisePropertyChanged(() => Images);
            }
        }

        #region Fields

        private readonly IComposerService _composerService;

        private bool _internetConnection;

        private TrackCompositionViewModel _trackComposition;

        #endregion Fields


        private void Upload()
        {
            ShowViewModel<UploadShakeViewModel>();
        }

        public ICommand UploadCommand
        {
            // Every read of this property builds a new MvxCommand around Upload.
            get { return new MvxCommand(Upload); }
        }
    }
}
