/*
 * Shows one feed of compositions selected by FeedFilterType, wrapping each Composition in a
 * CompositionViewModel that shares this object's repositories and page view model. LoadData
 * restarts at page 1 and replaces Compositions. If that page comes back null or empty, it loads
 * the Popular feed instead and sets NoCompositionsFromFriends. LoadMoreData then requests NextPage
 * and appends to the same collection, so it relies on LoadData having run first. Unauthorized
 * errors open the login screen when the shared handler allows it, and web errors go to
 * HandleWebException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using System.Collections.ObjectModel;
using Common.Core.Utils;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Common.Core.ViewModels;
using System.Windows.Input;
using Cirrious.CrossCore;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class FilteredCompositionListViewModel : BaseViewModel, ILoadData
    {
        private readonly ICompositionRepository _compositionRepository;
        /// <summary>
        /// Resolved from the Mvx container on first use through the properties below, not at
        /// construction.
        /// </summary>
        private IUserRepository _userRepository;
        private ILikeRepository _likeRepository;
        private ICommentRepository _commentRepository;

        private readonly BasePageViewModel _basePageViewModel;
        private bool _noCompositionsFromFriends;

        public FilteredCompositionListViewModel(FeedFilterType feedFilterType, ICompositionRepository compositionRepository, BasePageViewModel basePageViewModel)
        {
            _compositionRepository = compositionRepository;
            _basePageViewModel = basePageViewModel;
            FeedFilterType = feedFilterType;
        }

        protected IUserRepository UserRepository
        {
            get { return _userRepository ?? (_userRepository = Mvx.Resolve<IUserRepository>()); }
        }

        protected ILikeRepository LikeRepository
        {
            get { return _likeRepository ?? (_likeRepository = Mvx.Resolve<ILikeRepository>()); }
        }

        protected ICommentRepository CommentRepository
        {
            get { return _commentRepository ?? (_commentRepository = Mvx.Resolve<ICommentRepository>()); }
        }

        #region Data Properties

        private bool _dataLoaded;

        private ObservableCollection<CompositionViewModel> _compositions;

        public async Task LoadData()
        {
            try
            {
                IsLoading = true;
                // The last argument of Get is the page number, the same slot LoadMoreData fills
                // with NextPage; resetting CurrentPage to 1 makes later paging start from page 2.
                CurrentPage = 1;
                var compositions = await _compositionRepository.Get(FeedFilterType, string.Empty, 1, 1);

                // An empty first page switches to the Popular feed for this load only;
                // FeedFilterType itself is unchanged, so LoadMoreData keeps paging the original
                // filter.
                if (compositions == null || compositions.Count == 0)
                {
                    NoCompositionsFromFriends = true;

                    // Errors from the fallback request are handled here, so they do not reach the
                    // outer catches.
                    try
                    {
                        compositions = await _compositionRepository.Get(FeedFilterType.Popular, string.Empty, 1, 1);
                    }
                    catch (UnauthorizedAccessException e)
                    {
                        if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
                    }
                    catch (System.Net.WebException e)
                    {
                        this.HandleWebException(e);
                    }
                }
                else
                {
                    NoCompositionsFromFriends = false;
                }

                var result = compositions.Select(c =>
                                                 new CompositionViewModel(LikeRepository, CommentRepository, UserRepository, _compositionRepository, c, _basePageViewModel));

                // A new collection replaces the old one, so bindings see a single Compositions
                // change rather than one per item.
                Compositions = new ObservableCollection<CompositionViewModel>(result);
                // Paging is left open after every successful load; LoadMoreData closes it when a
                // page returns nothing.
                CanLoadMore = true;
                DataLoaded = true;
                IsLoading = false;
            }
            catch (UnauthorizedAccessException e)
            {
                // IsLoading is cleared on both error paths so a busy indicator does not stay on.
                IsLoading = false;
                if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException e)
            {
                IsLoading = false;
                this.HandleWebException(e);
            }
        }

        public async Task LoadMoreData()
        {
            try
            {
                IsLoading = true;
                var compositions = default(IList<Composition>);

                // Request errors are handled inline and leave compositions null, which the check
                // below treats like an empty page.
                try
                {
                    // Example: after LoadData, CurrentPage is 1, so this asks for page 2; success
                    // moves CurrentPage to 2, and the next call asks for page 3.
                    compositions = await _compositionRepository.Get(FeedFilterType, string.Empty, 1, NextPage);
                }
                catch (UnauthorizedAccessException e)
                {
                    if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
                }
                catch (System.Net.WebException e)
                {
                    this.HandleWebException(e);
                }

                if (compositions == null || compositions.Count == 0)
                {
                    // CurrentPage is left unchanged, so an empty or failed page does not advance
                    // paging.
                    CanLoadMore = false;
                }
                else
                {
                    CurrentPage = NextPage;
                    CanLoadMore = true;

                    // Items are appended to the existing collection, raising one collection change
                    // per added item.
                    foreach (var composition in compositions)
                    {
                        Compositions.Add(new CompositionViewModel(LikeRepository, CommentRepository, UserRepository, _compositionRepository, composition,
                                                                  _basePageViewModel));
                    }
                }
                DataLoaded = true;
                IsLoading = false;
            }
            catch (UnauthorizedAccessException e)
            {
                if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException e)
            {
                this.HandleWebException(e);
            }
        }

        public bool NoCompositionsFromFriends
        {
            get { return _noCompositionsFromFriends; }
            // Only LoadData sets this; SetProperty raises the change notification for bindings.
            private set { SetProperty(ref _noCompositionsFromFriends, value); }
        }

        public FeedFilterType FeedFilterType { get; private set; }

        public string Value
        {
            // Display text for the filter, looked up in CoreResources.
            get { return FeedFilterType.GetLocalizedText(typeof(CoreResources)); }
        }

        public bool DataLoaded
        {
            get { return _dataLoaded; }
            set { SetProperty(ref _dataLoaded, value); }
        }

        public ObservableCollection<CompositionViewModel> Compositions
        {
            get { return _compositions; }
            set { SetProperty(ref _compositions, value); }
        }

        #endregion
        #region Paging

        public int CurrentPage { get; private set; }
        public int NextPage { get { return CurrentPage + 1; } }
        private int MoreItemToLoad = 25;

        public bool CanLoadMore { get; private set; }

        public ICommand ReloadCompositionListCommand
        {
            // Each read of this property builds a new MvxCommand around ReloadCompositionList.
            get { return new MvxCommand(ReloadCompositionList); }
        }

        /// <summary>
        /// An async void command handler: its caller cannot await it, so the listed exceptions are
        /// handled inside.
        /// </summary>
        private async void ReloadCompositionList()
        {
            try
            {
                await LoadData();
            }
            catch (UnauthorizedAccessException e)
            {
                if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException e)
            {
                this.HandleWebException(e);
            }
        }

        #endregion
    }
}
