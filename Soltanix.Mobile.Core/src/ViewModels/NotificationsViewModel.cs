/*
 * Backs the notifications page. Init loads the data and then records a page view. LoadData fetches
 * the notifications and wraps each one with the service and this page. Setting Notifications
 * updates NotificationCount, and that raises change notices for HasNotifications and the mark-all
 * command, so its enabled state follows the count. Marking all as read sends the current items,
 * reloads, and then navigates back, whether the call succeeded or one of the two handled
 * exceptions was caught.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class NotificationsViewModel : ShBasePageViewModel
    {
        private readonly IBackgroundNotificationService _notificationService;

        public NotificationsViewModel(IAnalytics analytics, IBackgroundNotificationService notificationService) : base(analytics)
        {
            _notificationService = notificationService;
        }

        public async override Task LoadData()
        {
            IsLoading = true;
            var notifications = await _notificationService.GetNotifications();
            // A new collection is assigned, not filled in place, so that the Notifications setter
            // runs and refreshes the count. For example, three fetched notifications give a count
            // of 3 and enable the command.
            Notifications = new ObservableCollection<NotificationViewModel>(notifications.Select(n => new NotificationViewModel(n,_notificationService,this)));
            IsLoading = false;
            DataLoaded = true;
        }

        public async Task Init()
        {
            await LoadData();
            Analytics.TrackPageView(this);
        }


        private int _notificationCount;
        public int NotificationCount
        {
            get { return _notificationCount; }
            set
            {
                SetProperty(ref _notificationCount, value);
                RaisePropertyChanged(() => HasNotifications);
                // The command getter builds a new MvxCommand on each read. Raising this change
                // makes bindings fetch a fresh command whose can-execute check sees the new count.
                RaisePropertyChanged(() => MarkAllNotificationsReadCommand);
            }
        }

        public bool HasNotifications
        {
            get { return NotificationCount > 0; }
        }

        private ObservableCollection<NotificationViewModel> _notifications;
        public ObservableCollection<NotificationViewModel> Notifications
        {
            get { return _notifications; }
            set
            {
                SetProperty(ref _notifications, value);
                NotificationCount = value.Count;
            }
        }

        public ICommand MarkAllNotificationsReadCommand
        {
            get
            {
                return new MvxCommand(MarkAllNotificationsRead, () => NotificationCount > 0);
            }
        }

        private async void MarkAllNotificationsRead()
        {
            // The underlying models are copied into a list before any await, so the request sends
            // the items shown when the command ran.
            var notifs = _notifications.Select(n => n.Notification).ToList();
            try
            {
                await _notificationService.MarkAllNotificationsRead(notifs);
                await LoadData();
            }
            catch (UnauthorizedAccessException uae)
            {
                // Only a true result, meaning the session was ended, leads to the login screen. A
                // server error leaves the user on this page until it navigates back.
                if (this.HandleUnauthorizedAccess(uae))
                    ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException we)
            {
                this.HandleWebException(we);
            }
            // Runs after success and after either handled exception. Any other exception type
            // skips this step.
            NavigateBack(this);
        }
    }
}
