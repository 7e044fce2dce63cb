/*
 * Loads composition templates and wraps each one in a CompositionViewModel. The constructor
 * resolves the composition, comment, like and user repositories from the MvvmCross container and
 * keeps the given page view model. CreateCompositionViewModel passes all of these, plus the
 * composition, to every item it builds. LoadData replaces Compositions with a new collection after
 * each non-null result and leaves it unchanged when the repository returns null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.ViewModels.Mediathek;
using System.Threading.Tasks;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.PictureChooser;
using Common.Core.Services;
using Common.Core.ViewModels;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class WizardTemplateChooserViewModel
        : ShBasePageViewModel
    {
        #region Constructors and Destructor

        public WizardTemplateChooserViewModel(IAnalytics analytics,
                                              BasePageViewModel basePageViewModel)
            : base(analytics)
        {
            _compositionRepository = Mvx.Resolve<ICompositionRepository>();
            _commentRepository = Mvx.Resolve<ICommentRepository>();
            _likeRepository = Mvx.Resolve<ILikeRepository>();
            _userRepository = Mvx.Resolve<IUserRepository>();
            _basePageViewModel = basePageViewModel;
        }

        #endregion Constructors and Destructor

        public string DisplayName
        {
            get { return CoreResources.Wizard; }
        }

        public bool InternetConnection
        {
            get { return _internetConnection; }
            set { SetProperty(ref _internetConnection, value); }
        }

        public ObservableCollection<CompositionViewModel> Compositions
        {
            get { return _compositions; }
            set { SetProperty(ref _compositions, value); }
        }

        public override async Task LoadData()
        {
            IList<Composition> list = await _compositionRepository.GetTemplates();

            if (list != null)
            {
                // Select is lazy, so the items are created when the ObservableCollection
                // constructor enumerates them, one per template.
                IEnumerable<CompositionViewModel> all = list.Select(CreateCompositionViewModel);

                // Assigning through the property goes through SetProperty, so bound views are
                // notified and switch to the new collection.
                Compositions = new ObservableCollection<CompositionViewModel>(all);
            }
        }

        #region Fields

        private readonly ICompositionRepository _compositionRepository;

        private readonly BasePageViewModel _basePageViewModel;

        private readonly IUserRepository _userRepository;

        private readonly ILikeRepository _likeRepository;

        private readonly ICommentRepository _commentRepository;

        /// <summary>
        /// Starts as true, so the page assumes a connection until a setter changes it.
        /// </summary>
        private bool _internetConnection = true;

        private ObservableCollection<CompositionViewModel> _compositions;

        #endregion Fields

        /// <summary>
        /// Used as the Select projection in LoadData. Each call makes a separate item that shares
        /// the same repositories and page view model.
        /// </summary>
        private CompositionViewModel CreateCompositionViewModel(Composition composition)
        {
            return new CompositionViewModel(_likeRepository,
                                            _commentRepository,
                                            _userRepository,
                                            _compositionRepository,
                                            composition,
                                            _basePageViewModel);
        }
    }
}
