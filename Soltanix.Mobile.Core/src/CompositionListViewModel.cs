/*
 * Exposes a collection of composition view models to a page, with a flag telling bindings whether
 * it holds any entries. The constructor assigns through the property setter, so both change
 * notices fire at construction.
 */
using System.Collections.ObjectModel;
using Common.Core.Services;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;


namespace Soltanix.Mobile.Core
{
	public class CompositionListViewModel : ShBasePageViewModel
	{
        #region Fields
        ObservableCollection<CompositionViewModel> _compositions;
        public CompositionListViewModel(IAnalytics analytics, ObservableCollection<CompositionViewModel> compositions) : base(analytics) {
            Compositions = compositions;
        }
        #endregion

        public ObservableCollection<CompositionViewModel> Compositions {
            get { return _compositions; }
            set
            {
                _compositions = value;
                RaisePropertyChanged(() => Compositions);
                RaisePropertyChanged(() => HasCompositions);
            }
        }

        /// <summary>
        /// The count is read on every get. Only replacing the collection raises a notice for this
        /// flag; adding to or removing from the same collection does not.
        /// </summary>
        public bool HasCompositions
        {
            get { return _compositions.Count > 0; }
        }
    }
}
