/*
 * Runs a search for a term and exposes the users and clips it finds, both as its own result
 * collections and through two list view models that share those same collections. Init and the
 * search command both go through LoadData. It clears both lists, queries the repository only when
 * a term is set, merges the text and tag clip matches without duplicates, and then sets the
 * empty-state flags. The clear command empties the term and searches again, which leaves both
 * lists empty and both flags false.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Task = System.Threading.Tasks.Task;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class SearchViewModel : ShBasePageViewModel, IMvxAndroidTabbedView
    {
        private readonly ISearchRepository _searchRepository;
        private readonly IUserRepository _userRepository;
        private readonly ILikeRepository _likeRepository;
        private readonly ICommentRepository _commentRepository;
        private string _searchTerm;
        private bool _compositionSearchResultWasEmpty;
        private bool _userSearchResultWasEmpty;
        private bool _santaVisible;

        public SearchViewModel(IAnalytics analytics, ISearchRepository searchRepository) : base(analytics)
        {
            _searchRepository = searchRepository;
            // Only the search repository is injected, and the other repositories come from the Mvx
            // container.
            _userRepository = Mvx.Resolve<IUserRepository>();
            _likeRepository = Mvx.Resolve<ILikeRepository>();
            _commentRepository = Mvx.Resolve<ICommentRepository>();
            UserResult = new ObservableCollection<UserViewModel>();
            CompositionResult = new ObservableCollection<CompositionViewModel>();
            // The list view models receive the same collections, so filling CompositionResult or
            // UserResult updates them directly.
            CompositionsViewModel = new CompositionListViewModel(analytics, CompositionResult);
            UserListViewModel = new UserListViewModel(analytics, UserResult);

            //Tabs
            TabViewModels = new List<BaseViewModel>();
            // Only the composition list is added as a tab, while the user list is exposed through
            // UserListViewModel.
            TabViewModels.Add(CompositionsViewModel);
        }

        public async Task Init(string searchTerm)
        {
            // Set before loading because LoadData reads SearchTerm.
            SearchTerm = searchTerm;
            await LoadData();
            // Init has no try block, so an exception from LoadData reaches its caller and the page
            // view is skipped.
            Analytics.TrackPageView(this);
        }

        public override async Task LoadData()
        {
            // Cleared before the await, so earlier results disappear while the new search is still
            // running.
            UserResult.Clear();
            CompositionResult.Clear();
            // No term (a new or cleared screen) asks nothing and shows no empty state.
            var searchResult = string.IsNullOrEmpty(SearchTerm) ? null : await _searchRepository.Get(SearchTerm);
            if (searchResult != null)
            {
                // A failed search has null lists; a clip found by text and by tag is shown once.
                foreach (var user in searchResult.Users ?? new ObservableCollection<User>())
                    UserResult.Add(new UserViewModel(user, _userRepository));
                var clips = (searchResult.ClipsByText ?? new ObservableCollection<Composition>()).Concat(searchResult.ClipsByTag ?? new ObservableCollection<Composition>());
                // Grouping by Id keeps the first occurrence in order, with text matches first. For
                // example, text ids 1,2 and tag ids 2,3 give 1,2,3, with clip 2 taken from the
                // text list.
                foreach (var clip in clips.GroupBy(c => c.Id).Select(g => g.First()))
                    CompositionResult.Add(new CompositionViewModel(_likeRepository, _commentRepository, _userRepository, Mvx.Resolve<ICompositionRepository>(), clip, this));
            }
            // A search that finds users but no clips sets this flag true and
            // UserSearchResultWasEmpty false, while no term at all leaves both false.
            CompositionSearchResultWasEmpty = searchResult != null && CompositionResult.Count == 0;
            UserSearchResultWasEmpty = searchResult != null && UserResult.Count == 0;
            // Assigned again so the tabs raise HasCompositions and HasUsers.
            CompositionsViewModel.Compositions = CompositionResult;
            UserListViewModel.Users = UserResult;
        }

        public string SearchTerm
        {
            get { return _searchTerm; }
            set
            {
                // An unchanged value raises no notification and skips the check below.
                if (_searchTerm == value) return;
                _searchTerm = value;
                RaisePropertyChanged(() => SearchTerm);

                //Hidden function
                if(_searchTerm.ToLower() == "santa is coming to town")
                {
                    SantaVisible = true;
                }
            }
        }

        public ObservableCollection<UserViewModel> UserResult { get; private set; }

        public ObservableCollection<CompositionViewModel> CompositionResult { get; private set; }

        public List<BaseViewModel> TabViewModels { get; private set; }

        public CompositionListViewModel CompositionsViewModel { get; private set; }

        public UserListViewModel UserListViewModel { get; private set; }

        public bool CompositionSearchResultWasEmpty
        {
            get { return _compositionSearchResultWasEmpty; }
            private set
            {
                // A change is raised on every assignment, even when the value is the same, so
                // views re-read the flag after each search.
                _compositionSearchResultWasEmpty = value;
                RaisePropertyChanged(() => CompositionSearchResultWasEmpty);
            }
        }

        public bool UserSearchResultWasEmpty
        {
            get { return _userSearchResultWasEmpty; }
            private set
            {
                _userSearchResultWasEmpty = value;
                RaisePropertyChanged(() => UserSearchResultWasEmpty);
            }
        }

        public bool SantaVisible    
        {
            get { return _santaVisible; }
            set { SetProperty(ref _santaVisible, value, () => SantaVisible, null); }
        }

        public ICommand SearchCommand
        {
            // A new command is built on each read, and each one runs Search.
            get { return new MvxCommand(Search); }
        }

        /// <summary>
        /// async void, so the caller cannot await completion; a failed search is reported here, as
        /// an exception would not reach the command.
        /// </summary>
        private async void Search()
        {
            try
            {
                await LoadData();
            }
            catch (UnauthorizedAccessException e)
            {
                // The login screen is shown only when the handler returns true.
                if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (WebException e)
            {
                this.HandleWebException(e);
            }
            catch (HttpRequestException)
            {
                // No connection or the server unreachable: the same message as a web error.
                this.HandleWebException(null);
            }
        }

        public ICommand ClearSearchCommand
        {
            get { return new MvxCommand(() =>
            {
                // Empty rather than null, so the next LoadData skips the repository call.
                SearchTerm = string.Empty;
                RaisePropertyChanged(() => SearchTerm);
                // With no term, the search empties both result lists and their empty states.
                Search();
            }); }
        }
    }
}
