/*
 * Page view model that loads the notification setting for one mail type and wraps it in a
 * NotificationSettingViewModel for binding. Init awaits LoadData, which sets IsLoading around the
 * repository lookup and handles unauthorized and web errors instead of rethrowing them. LoadData
 * then marks DataLoaded and raises change notifications for all properties. On phones, a page view
 * is tracked.
 */
using System;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class NotificationSettingPageViewModel : BasePageViewModel, ISettingsViewModel
    {
        private readonly ISettings _settings;
        private readonly INotificationSettingsRepository _notificationSettingsRepository;
        private bool _dataLoaded = false;

        public NotificationSettingPageViewModel(IAnalytics analytics, INotificationSettingsRepository notificationSettingsRepository, ISettings settings) : base(analytics)
        {
            _notificationSettingsRepository = notificationSettingsRepository;
            _settings = settings;
        }

        public string Caption
        {
            get { return CoreResources.SettingsNotifications; }
        }

        /// <summary>
        /// Stays null if the lookup throws.
        /// </summary>
        public NotificationSettingViewModel NotificationSettings { get; private set; }

        public bool DataLoaded
        {
            get { return _dataLoaded; }
            set
            {
                SetProperty(ref _dataLoaded, value, () => DataLoaded);
            }
        }

        /// <summary>
        /// Because this is async void, callers cannot await it.
        /// </summary>
        public async void Init(MailType type)
        {
            await LoadData(type);

            if (_settings.IsPhone)
                Analytics.TrackPageView(this);
        }

        private async Task LoadData(MailType type)
        {
            IsLoading = true;

            try
            {
                var notificationSetting = await _notificationSettingsRepository.Get(type);
                NotificationSettings = new NotificationSettingViewModel(notificationSetting, _notificationSettingsRepository);
            }
            catch (UnauthorizedAccessException ex)
            {
                // Navigates to login only when HandleUnauthorizedAccess returns true.
                if (this.HandleUnauthorizedAccess(ex))
                    ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException ex)
            {
                this.HandleWebException(ex);
            }

            // Set even after a caught failure, so DataLoaded means the attempt finished, not that
            // NotificationSettings holds data.
            DataLoaded = true;

            IsLoading = false;

            if (_settings.IsPhone)
                Analytics.TrackPageView(this);

            // NotificationSettings raises no change notification from its setter, so raising all
            // properties is what lets bindings pick up the new wrapper.
            RaiseAllPropertiesChanged();
        }
    }
}
