/*
 * A page view model that keeps one filtered composition list per FeedFilterType value and tracks
 * the active one by index. It copies the active list's compositions into CurrentCompositionList
 * for the view. Changing the active index, directly or through ActiveFeedFilterType or
 * ActiveFilteredCompositionList, loads that list on first use and otherwise only re-copies its
 * cached items. LoadMoreData asks the active list for more items and appends only compositions
 * whose item id is not already shown. A messenger subscription refreshes the notification badge
 * properties when a background notification reports a NotificationCount change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.ViewModels;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class FeedViewModel : ShBasePageViewModel
    {
        private readonly IBackgroundNotificationService _notificationService;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Kept in a field because MvvmCross messenger subscriptions are weakly held by default and
        /// last only while their token is referenced.
        /// </summary>
        private readonly MvxSubscriptionToken _tokenBackgroundNotifications;
		/// <summary>
		/// Starts true, so InternetConnection reads as connected until something sets it false.
		/// </summary>
		private bool _internetConnection = true;
        private int _activeFilteredCompositionListIndex;

        private ObservableCollection<FilteredCompositionListViewModel> _filteredCompositionLists;
        private ObservableCollection<CompositionViewModel> _currentCompositionList;

        private bool _isLoadingMoreItems;

        public FeedViewModel(IAnalytics analytics, BasePageViewModel basePageViewModel, IBackgroundNotificationService notificationService)
            : base(analytics)
        {
            _notificationService = notificationService;

            _messenger = Mvx.Resolve<IMvxMessenger>();
            _tokenBackgroundNotifications = _messenger.Subscribe<BackgroundNotificationMessage>(m => OnBackgroundNotificationMessage(m));

            _currentCompositionList = new ObservableCollection<CompositionViewModel>();

            var repository = Mvx.Resolve<ICompositionRepository>();
            _filteredCompositionLists = new ObservableCollection<FilteredCompositionListViewModel>();

            // Creates one list per enum value, in the order Enum.GetValues returns them;
            // ActiveFeedFilterType finds a type's position by searching this collection.
            foreach (FeedFilterType feedFilterType in Enum.GetValues(typeof(FeedFilterType)))
            {
                _filteredCompositionLists.Add(new FilteredCompositionListViewModel(feedFilterType, repository, basePageViewModel));
            }
        }

        /// <summary>
        /// Reloads only the active list, then rebuilds the displayed items from it;
        /// ReloadActiveList and first-time list activation both go through here.
        /// </summary>
        public async override Task LoadData()
        {
            await ActiveFilteredCompositionList.LoadData();
            await SwitchList();
        }

        /// <summary>
        /// Clears and refills the existing collection instead of replacing it, so bound views keep
        /// the same instance. When the active list has no Compositions, the display is left empty
        /// and DataLoaded is not set.
        /// </summary>
        private async Task SwitchList()
        {
            IsLoading = true;
            CurrentCompositionList.Clear();

            if (ActiveFilteredCompositionList.Compositions == null)
            {
                IsLoading = false;
                return;
            }

            foreach (CompositionViewModel composition in ActiveFilteredCompositionList.Compositions)
            {
                CurrentCompositionList.Add(composition);
            }

            IsLoading = false;
            DataLoaded = true;

            RaisePropertyChanged(() => CurrentCompositionList);
        }

        public string DisplayName
        {
            get { return CoreResources.Feed; }
        }

        public bool InternetConnection
        {
            // While loading, this reports connected no matter what the stored flag holds.
            get { return IsLoading || _internetConnection; }
            set
            {
                SetProperty(ref _internetConnection, value);
            }
        }

        /// <summary>
        /// If the requested type is already at the current index, the setter does nothing, and the
        /// LoadData call below performs the load.
        /// </summary>
        public async Task Init(FeedFilterType feedFilterType = FeedFilterType.Friends)
        {
            ActiveFeedFilterType = feedFilterType;
            await LoadData();
            Analytics.TrackPageView(this);
        }

        public int ActiveFilteredCompositionListIndex
        {
            get { return _activeFilteredCompositionListIndex; }
            set
            {
                SetActiveFilteredCompositionListIndex(value);
            }
        }
        /// <summary>
        /// async void so the index setter can start it without waiting; the setter returns before
        /// loading finishes. An unchanged index returns early, so there is no reload and no
        /// analytics event.
        /// </summary>
        private async void SetActiveFilteredCompositionListIndex(int value)
        {

            if (_activeFilteredCompositionListIndex == value)
            {
                return;
            }

            _activeFilteredCompositionListIndex = value;
            // The filter type and active list are both derived from the index, so all three notify
            // together.
            RaisePropertyChanged(() => ActiveFilteredCompositionListIndex);
            RaisePropertyChanged(() => ActiveFeedFilterType);
            RaisePropertyChanged(() => ActiveFilteredCompositionList);

            // A list that has never loaded is fetched first; a loaded one is only copied across
            // from its cache.
            if (!ActiveFilteredCompositionList.DataLoaded)
            {
                await LoadData();
            }
            else
            {
                await SwitchList();
            }

            Analytics.TrackEvent("feed", "filterType", ActiveFeedFilterType.ToString());
        }

        public FeedFilterType ActiveFeedFilterType
        {
            get { return ActiveFilteredCompositionList.FeedFilterType; }
            set
            {
                // Maps the filter type to the position of its list and routes the change through
                // the index setter.
                ActiveFilteredCompositionListIndex = _filteredCompositionLists.IndexOf(_filteredCompositionLists.FirstOrDefault(f => f.FeedFilterType == value));
            }
        }

        public FilteredCompositionListViewModel ActiveFilteredCompositionList
        {
            get { return _filteredCompositionLists[_activeFilteredCompositionListIndex]; }
            set
            {
                ActiveFilteredCompositionListIndex = _filteredCompositionLists.IndexOf(value);
            }
        }

        public ObservableCollection<FilteredCompositionListViewModel> FilteredCompositionLists
        {
            get { return _filteredCompositionLists; }
            set { SetProperty(ref _filteredCompositionLists, value); }
        }

        public ObservableCollection<CompositionViewModel> CurrentCompositionList
        {
            get { return _currentCompositionList; }
            private set
            {
                SetProperty(ref _currentCompositionList, value);
            }
        }

        public int NotificationCount
        {
            get { return _notificationService.NotificationCount; }
        }

        public bool NotificationsBadgeHidden
        {
            // Hides the badge for a count of zero or below.
            get { return NotificationCount <= 0; }
        }

        public bool IsLoadingMoreItems
        {
            get { return _isLoadingMoreItems; }
            set { SetProperty(ref _isLoadingMoreItems, value); }
        }

        /// <summary>
        /// Appends rather than rebuilds. For example, if ids 1, 2 and 3 are shown and the list now
        /// holds 1 to 5, only 4 and 5 are added. IsLoadingMoreItems is reset on both the null path
        /// and the normal path.
        /// </summary>
        public async Task LoadMoreData()
        {
            IsLoadingMoreItems = true;
            await ActiveFilteredCompositionList.LoadMoreData();

            if (ActiveFilteredCompositionList.Compositions == null)
            {
                IsLoadingMoreItems = false;
                return;
            }

            foreach (var composition in ActiveFilteredCompositionList.Compositions)
            {
                if (CurrentCompositionList.FirstOrDefault(shown => composition.Item.Id == shown.Item.Id) == null)
                {
                    CurrentCompositionList.Add(composition);
                }
            }

            IsLoadingMoreItems = false;
            return;
        }

        public ICommand ReloadActiveListCommand
        {
            // Each read builds a new command instance.
            get { return new MvxCommand(ReloadActiveList); }
        }

        private async void ReloadActiveList()
        {
            await LoadData();
        }

        public ICommand SearchCommand
        {
            get { return new MvxCommand(Search); }
        }

        private void Search()
        {
            ShowViewModel<SearchViewModel>();
        }

        public ICommand ToggleNotificationsVisibleCommand
        {
            get { return new MvxCommand(ToggleNotificationsVisible); }
        }

        private void ToggleNotificationsVisible()
        {
            ShowViewModel<NotificationsViewModel>();
        }

        /// <summary>
        /// Only messages naming NotificationCount are handled; the badge flag is raised as well
        /// because it is derived from the count.
        /// </summary>
        private void OnBackgroundNotificationMessage(BackgroundNotificationMessage m)
        {
            if (m.PropertyName == "NotificationCount")
            {
                RaisePropertyChanged(() => NotificationCount);
                RaisePropertyChanged(() => NotificationsBadgeHidden);
            }
        }
    }
}
