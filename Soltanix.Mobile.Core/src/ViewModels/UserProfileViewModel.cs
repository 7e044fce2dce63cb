/*
 * A view model for a profile page that loads one user's profile and shows that user, their
 * followers, who they follow and their compositions as three tabs. Init stores the profile id and
 * calls LoadData, which fetches the profile and assigns it to Profile. The Profile setter rebuilds
 * the three collections and hands the same instances to the tab view models. LoadMoreData appends
 * further pages of compositions, and RefreshComposition replaces the list with a fresh first page.
 * Both rely on the _canLoadMore flag, which the setter and each fetch keep up to date.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Windows.Input;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Resources;
using System.Collections.ObjectModel;
using Soltanix.Mobile.Core.Services;
using System.Linq;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.ViewModels.Items;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Cirrious.CrossCore.Platform;
using Common.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class UserProfileViewModel : ShBasePageViewModel, IMvxAndroidTabbedView
    {
        private readonly IUserRepository _userRepository;
		private ICompositionRepository _compositionRepository;
		private readonly IAccountService _accountService;
        private readonly ISettings _settings;
		private readonly IAnalytics _analytics;

        /// <summary>
        /// Page size for LoadMoreData; a page that comes back shorter than this ends paging.
        /// </summary>
        private int MoreItemToLoad = 5;
        /// <summary>
        /// Size of the first page of compositions; a first page shorter than this means no more
        /// pages exist.
        /// </summary>
        private int InitialComposition = 25;

		private int _profileId;
		private Profile _profile;
		private ICommentRepository _commentRepository;
		private ILikeRepository _likeRepository;
		private bool _canLoadMore;
		private UserViewModel _user;
		private ObservableCollection<UserViewModel> _followers;
		private ObservableCollection<UserViewModel> _following;
		private ObservableCollection<CompositionViewModel> _compositions;
		private bool _settingsVisible = false;
		private bool _isLoadingMoreItems;
		private bool _isRefreshingItems;

		public UserProfileViewModel(
			IAnalytics analytics,
            IUserRepository userRepository,
            IAccountService accountService,
            ISettings settings
            ) : base(analytics)
        {
            _settings = settings;
            _userRepository = userRepository;
			_accountService = accountService;
			// Resolved here too because LoadMoreData and RefreshComposition call this repository.
			_compositionRepository = Mvx.Resolve<ICompositionRepository>();
			_analytics = analytics;

			// The tab models start with empty collections so views can bind before a profile
			// arrives; the Profile setter replaces them.
			CompositionsViewModel = new CompositionListViewModel (analytics, new ObservableCollection<CompositionViewModel> ());
			FollowerViewModel = new UserListViewModel (analytics, new ObservableCollection<UserViewModel> ());
			FollowingViewModel = new UserListViewModel (analytics, new ObservableCollection<UserViewModel> ());

			// Tab order is compositions, then followers, then following.
			TabViewModels = new List<Common.Core.ViewModels.BaseViewModel> ();

			TabViewModels.Add (CompositionsViewModel);
			TabViewModels.Add (FollowerViewModel);
			TabViewModels.Add (FollowingViewModel);
        }

		private int ProfileId {get; set;}

		// Added setter, because you're likely going to re-use the ViewModel with
		// navigation type events that don't include re-initialization - which means
		// changing the profile without forcing data to be re-reretrieved.
		protected Profile Profile {
			get { return _profile; }
			private set {
				// A reference check, so assigning the same instance raises no notifications.
				if (_profile == value) {
					return;
				}

				_profile = value;

				// A null profile leaves empty collections rather than null ones, so bound lists
				// simply show nothing.
				if (_profile == null) {
					_user = null;
					_followers = new ObservableCollection<UserViewModel> ();
					_following = new ObservableCollection<UserViewModel> ();
					_compositions = new ObservableCollection<CompositionViewModel> ();
				} else {
					// These repositories are resolved only once a profile is set, and the
					// CompositionViewModel instances built later in LoadMoreData and
					// RefreshComposition reuse them.
					_likeRepository = Mvx.Resolve<ILikeRepository> ();
					_compositionRepository = Mvx.Resolve<ICompositionRepository> ();
					_commentRepository = Mvx.Resolve<ICommentRepository> ();

					_user = new UserViewModel (_profile.UserProfile, _userRepository);
					_followers = new ObservableCollection<UserViewModel> (
						_profile.FollowerList.Select (f => {
							return new UserViewModel (f, _userRepository);
						}));
					_following = new ObservableCollection<UserViewModel> (
						_profile.FollowingList.Select (f => {
							return new UserViewModel (f, _userRepository);
						}));
					_compositions = new ObservableCollection<CompositionViewModel> (
						_profile.CompositionList.Select (c => {
								return new CompositionViewModel (_likeRepository, _commentRepository, _userRepository, _compositionRepository, c, this);
								}));
				}

				// The tab models share these exact instances, so items added or cleared later show
				// in the tabs without reassigning.
				CompositionsViewModel.Compositions = _compositions;
				FollowerViewModel.Users = _followers;
				FollowingViewModel.Users = _following;

				// A first page of exactly 25 compositions allows loading more, while 24 marks the
				// list complete.
				_canLoadMore = (Compositions.Count < InitialComposition) ? false : true;

				// The backing fields were set directly, so this single call notifies User, the
				// counts, the collections and the flags together.
				this.RaiseAllPropertiesChanged ();
			}
		}

		public string DisplayName {
			get { return CoreResources.Profile; }
		}

		private bool _internetConnection = true;

		public bool InternetConnection
		{
			// Reports a connection while loading so an offline state is not shown mid-load.
			get { return IsLoading || _internetConnection; }
			set {
				SetProperty(ref _internetConnection, value, () => InternetConnection);
			}
		}

		public UserViewModel User 
		{
			get 
			{ 
				return _user; 
			}
			private set 
			{ 
				_user = value; 
				RaisePropertyChanged(() => User); 
			}
		}

		public int ActualCompositionCount 
		{
			// The count comes from the server profile, not from Compositions.Count, which only
			// holds the pages fetched so far.
			get { return Profile == null ? 0 : Profile.ActualCompositionCount; }
		}

		public int FollowerCount 
		{
			get { return Profile == null ? 0 : Profile.FollowerCount; }
		}

		public int FollowingCount 
		{
			get { return Profile == null ? 0 : Profile.FollowingCount; }
		}

		public bool CanFollow 
		{
			get { return Profile != null && Profile.CanFollow; }
		}

		public ObservableCollection<UserViewModel> Followers 
		{
			get { return _followers; }
		}

		public ObservableCollection<UserViewModel> Following 
		{
			get { return _following; }
		}

		public ObservableCollection<CompositionViewModel> Compositions
		{
			get { return _compositions; }
		}

		public bool HasNoCompositions
		{
			// True only once a profile has loaded and it reports zero compositions, so an
			// empty-state view does not flash during loading.
			get { return !IsLoading && Profile != null && !(ActualCompositionCount > 0); }
		}

		public bool SettingsVisible
		{
			get { return _settingsVisible; }
			set { SetProperty (ref _settingsVisible, value, () => SettingsVisible); }
		}

		public List<Common.Core.ViewModels.BaseViewModel> TabViewModels { get; private set; }
		public CompositionListViewModel CompositionsViewModel { get; private set;}
		public UserListViewModel FollowerViewModel { get; private set;}
		public UserListViewModel FollowingViewModel { get; private set;}

		public bool IsLoadingMoreItems
		{
			get { return _isLoadingMoreItems; }
			set {
				SetProperty(ref _isLoadingMoreItems, value, () => IsLoadingMoreItems);
			}
		}

		public bool IsRefreshingItems
		{
			get { return _isRefreshingItems; }
			set {
				SetProperty(ref _isRefreshingItems, value, () => IsRefreshingItems);
			}
		}

		public override async Task LoadData()
		{
			// Profile id 0 (the profile tab) is the signed-in account's own profile.
			if (_profileId == 0)
				await _accountService.Load();
			// For id 0, the account id is read after the account has been loaded above.
			Profile = await _userRepository.GetProfile(_profileId != 0 ? _profileId : _accountService.Account.Id);
		}

		public async Task Init (int profileId = 0) 
		{
			_profileId = profileId;
			await LoadData ();
			// The page view is tracked only after the data has loaded.
			Analytics.TrackPageView (this);
		}

		public async Task LoadMoreData()
		{
			// A call while the previous one is still loading is ignored, as it would ask for the
			// same offset again.
			if (_canLoadMore && !IsLoadingMoreItems) {
				IsLoadingMoreItems = true;
				IList<Composition> compositions = null;

				try {
					// The count already shown is the offset: with 25 shown, this asks for 5 items
					// starting at 25.
					compositions = await _compositionRepository.GetUserCompositions (Profile.UserProfile.Id, Compositions.Count, MoreItemToLoad);
				} catch (UnauthorizedAccessException e) {
					if (this.HandleUnauthorizedAccess (e)) {
						ShowViewModel<LoginRegisterViewModel> ();
					}
				} catch (WebException we) {
					this.HandleWebException (we);
				}

				// An exception leaves compositions null, so a failed request also ends paging,
				// just like an empty page.
				if (compositions == null || compositions.Count == 0) {
					_canLoadMore = false;
				} else {
					foreach (var composition in compositions) {
						_compositions.Add (
							new CompositionViewModel (_likeRepository, _commentRepository, _userRepository, _compositionRepository, composition, this)
						);
					}

					// A full page of 5 means more may remain; a page of 3 means the end has been
					// reached.
					_canLoadMore = (compositions.Count >= MoreItemToLoad);
				}

				// Reassigns the same collection instance so the compositions tab stays on the list
				// that was just extended.
				CompositionsViewModel.Compositions = Compositions;
				DataLoaded = true;
				IsLoadingMoreItems = false;
				RaisePropertyChanged (() => Compositions);
			}
		}

		public async Task RefreshComposition()
		{
			IsRefreshingItems = true;

			IList<Composition> compositions = null;


			try {
				compositions = await _compositionRepository.GetUserCompositions (Profile.UserProfile.Id, 0, InitialComposition);
			} catch (UnauthorizedAccessException e) {
				if (this.HandleUnauthorizedAccess (e)) {
					ShowViewModel<LoginRegisterViewModel> ();
				}
			} catch (WebException we) {
				this.HandleWebException (we);
			}

			// A failed refresh keeps the items shown and paging as it was.
			if (compositions == null) {
				IsRefreshingItems = false;
				return;
			}

			// Clearing keeps the same instance, so the tab model and any bound views see the
			// change.
			_compositions.Clear();

			// An empty result leaves the list cleared and turns paging off.
			if (compositions.Count == 0) {
				_canLoadMore = false;
			} else {
				foreach (var composition in compositions) {
					_compositions.Add (
						new CompositionViewModel (_likeRepository, _commentRepository, _userRepository, _compositionRepository, composition, this)
					);
				}

				// This applies the same first-page rule as the Profile setter.
				_canLoadMore = (_compositions.Count < InitialComposition) ? false : true;
			}

			CompositionsViewModel.Compositions = Compositions;
			DataLoaded = true;

			IsRefreshingItems = false;
			RaisePropertyChanged (() => Compositions);
		}

		public ICommand ToggleSettingsVisibleCommand {
			// Each read builds a new command that wraps ToggleSettingsVisible.
			get { return new MvxCommand (ToggleSettingsVisible); }
		}

		private void ToggleSettingsVisible()
		{
			// Opens the settings screen and also flips SettingsVisible, so a view bound to the
			// flag can react.
			ShowViewModel<SettingsViewModel> ();
			SettingsVisible = !SettingsVisible;
		}
    }
}
