/*
 * Loads the user's notification settings and wraps each one in an item view model that shares this
 * view model's repository. Init awaits LoadData, which raises IsLoading, fetches the settings, and
 * handles authorization and network errors. It then marks the data loaded and raises change
 * notifications for every property. On phones it records a page view.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Common.Core.Services;
using Common.Core.ViewModels;
using Cirrious.CrossCore;

namespace Soltanix.Mobile.Core.ViewModels.Settings
{
    public class NotificationSettingsViewModel : BasePageViewModel, ISettingsViewModel, ILoadData
    {
        private readonly ISettings _settings;
        private readonly INotificationSettingsRepository _notificationSettingsRepository;

        public NotificationSettingsViewModel(IAnalytics analytics, INotificationSettingsRepository notificationSettingsRepository, ISettings settings) : base(analytics)
        {
            _notificationSettingsRepository = notificationSettingsRepository;
            _settings = settings;
        }
    
        public string Caption { get { return Resources.CoreResources.SettingsNotifications; } }

        public async Task Init()
        {
            await LoadData();

            if (_settings.IsPhone)
            {
                Analytics.TrackPageView(this);
            }
        }

        public ObservableCollection<NotificationSettingViewModel> NotificationSettings { get; private set; }

        private bool _dataLoaded;
        public bool DataLoaded
        {
            get { return _dataLoaded; }
            set
            {
                SetProperty(ref _dataLoaded, value, () => DataLoaded);
            }
        }
        
        public async Task LoadData()
        {
            IsLoading = true;
            
            try
            { 
                var notificationSettings = await _notificationSettingsRepository.Get();     
            
                // A new collection replaces the old one rather than being filled in place. The
                // private setter raises no notification, so bindings see it only through the
                // RaiseAllPropertiesChanged call further down. If the fetch throws, the previous
                // value remains, which is null on a first load.
                NotificationSettings = new ObservableCollection<NotificationSettingViewModel>(notificationSettings.Select(s => ToNotificationSettingViewModel(s)));
            }
            catch (UnauthorizedAccessException ex)
            {
                // Navigation to the login screen happens only when the handler returns true.
                if (this.HandleUnauthorizedAccess(ex))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }

            // These lines also run after either caught exception, so DataLoaded becomes true even
            // when the load failed. Any other exception type skips them and leaves IsLoading set.
            DataLoaded = true;
            IsLoading = false;

            if (_settings.IsPhone)
            {
                Analytics.TrackPageView(this);
            }

            RaiseAllPropertiesChanged();
        }

        private NotificationSettingViewModel ToNotificationSettingViewModel(NotificationSetting s)
        {
            return new NotificationSettingViewModel(s,_notificationSettingsRepository);
        }
    }
}
