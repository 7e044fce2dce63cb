/*
 * Tracks the unread notification count and the upload progress, and publishes a
 * BackgroundNotificationMessage with the property name through the MvvmCross messenger whenever a
 * tracked value changes. Reading NotificationCount starts a fire-and-forget refresh that fetches
 * from INotificationRepository when forced or once two minutes have passed; the first refresh also
 * creates a timer that repeats the check every two minutes. The mark-read calls force a refresh.
 * Authentication and network failures become an empty list, false or zero. AddUploadTask and
 * FinishUploadTask keep a running list and a total, from which UploadsDone and UploadInProgress
 * are derived.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;

using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core.Services
{
    public class AbstractBackgroundNotificationService : IBackgroundNotificationService
    {
        private readonly INotificationRepository _notificationRepository;
        private readonly IMvxMessenger _messenger;
        private Timer _timer;
        private int _notificationCount;
        private int _totalUploads;
        /// <summary>
        /// Two minutes, which is 120000 ms once converted for the timer.
        /// </summary>
        private TimeSpan _updateInterval = new TimeSpan(0, 2, 0);
        /// <summary>
        /// Starts unset, so the first read fetches the count.
        /// </summary>
        private DateTime _lastCountRefresh;

        public AbstractBackgroundNotificationService(INotificationRepository notificationRepository)
        {
            _notificationRepository = notificationRepository;
            // Resolved from the Mvx container at construction, so IMvxMessenger must be registered
            // before this service is created.
            _messenger = Mvx.Resolve<IMvxMessenger>();
            RunningUploads = new List<UploadTask>();
        }

        public virtual async Task<List<Notification>> GetNotifications(int count = 99)
        {
            try
            {
                // A failed read (null) counts as no notifications.
                var result = await _notificationRepository.GetNotifications(count) ?? new NotificationResult { Notifications = new List<Notification>() };
                // Set through the property, so a message is published only if the count changed.
                NotificationCount = result.Count;
                return result.Notifications;
            }
            catch (UnauthorizedAccessException)
            {
                return new List<Notification>();
            }
            catch (System.Net.WebException)
            {
                return new List<Notification>();
            }
        }

        public virtual async Task<bool> MarkNotificationRead(int id)
        {
            try
            {
                var result = await _notificationRepository.MarkNotificationRead(id);
                // RefreshNotificationCount is async void and is not awaited, so the returned
                // result does not wait for the new count; the new count arrives later through a
                // message.
                RefreshNotificationCount(true);
                return result;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (System.Net.WebException)
            {

                return false;
            }
        }

        public virtual async Task<bool> MarkAllNotificationsRead(List<Notification> notifications)
        {
            try
            {
                var result = await _notificationRepository.MarkAllNotificationsRead(notifications);
                RefreshNotificationCount(true);
                return result;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (System.Net.WebException)
            {

                return false;
            }
        }

        /// <summary>
        /// Fetches the count only when forced or when the interval has passed, maps the known
        /// failure types to zero, and lazily starts the repeating timer.
        /// </summary>
        private async void  RefreshNotificationCount(bool forceUpdate = false)
        {
            try
            {
                // Example: after a fetch at 10:00:00, a read at 10:01:30 sees 1.5 minutes, which
                // is not more than 2, so nothing is fetched; a read at 10:02:01 fetches again.
                if (forceUpdate || DateTime.Now - _lastCountRefresh > _updateInterval)
                {
                    // The timestamp is set before the await, so reads made while the fetch is
                    // pending see a recent time and do not start a second request.
                    _lastCountRefresh = DateTime.Now;
                    NotificationCount = await _notificationRepository.GetNotificationCount();
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Failed authentication reads as no notifications.
                NotificationCount = 0;
            }
            catch (System.Net.WebException)
            {
                NotificationCount = 0;
            }
            catch (System.Net.Http.HttpRequestException)
            {
                // An unreachable server surfaces here as HttpRequestException, a timeout as a
                // cancelled task; both read as zero too, as this runs unobserved on the timer.
                NotificationCount = 0;
            }
            catch (TaskCanceledException)
            {
                NotificationCount = 0;
            }
                           
            // The timer is created once, after the first refresh finishes. Its ticks run without
            // forcing, so a tick that comes less than two minutes after a forced refresh is
            // skipped.
            if (_timer == null)
            {
                // The due time and the period are both 120000 ms.
                _timer = new Timer(delegate(object state) { RefreshNotificationCount(); }, null, (int)_updateInterval.TotalMilliseconds, (int)_updateInterval.TotalMilliseconds);
            }
        }

        public virtual int NotificationCount
        {
            get
            {
                // Returns the cached value at once; a fetched value replaces it later and is
                // announced by the setter.
                RefreshNotificationCount();
                return _notificationCount;
            }
            private set
            {
                if (_notificationCount == value)
                    return;
                _notificationCount = value;
                RaisePropertyChanged(() => NotificationCount);
            }
        }

        /// <summary>
        /// Holds the tasks that have been added and not yet finished; TotalUploads counts every
        /// task added since the list was last empty.
        /// </summary>
        public virtual List<UploadTask> RunningUploads { get; private set; }

        public virtual int TotalUploads
        {
            get { return _totalUploads; }
            private set
            {
                if (_totalUploads == value)
                    return;
                _totalUploads = value;
                RaisePropertyChanged(() => TotalUploads);
                // UploadsDone and UploadInProgress are both derived from _totalUploads, so they
                // are announced together with it.
                RaisePropertyChanged(() => UploadsDone);
                RaisePropertyChanged(() => UploadInProgress);
            }
        }

        public virtual int UploadsDone
        {
            get
            {
                // Example: with 3 tasks added and 1 finished, the total is 3, 2 are running, and
                // this returns 1.
                return _totalUploads - RunningUploads.Count;
            }
        }

        public virtual bool UploadInProgress
        {
            // Stays true until the last running task finishes, because only then is the total
            // reset to 0.
            get { return _totalUploads > 0; }
        }

        public virtual void AddUploadTask(UploadTask task)
        {
            RunningUploads.Add(task);
            // Goes through the private setter, so the change is published.
            TotalUploads++;
        }

        public virtual void FinishUploadTask(UploadTask task)
        {
            // Removing a task that is not in the list changes nothing, but the empty check below
            // still runs.
            RunningUploads.Remove(task);
            // When the last task finishes, the total drops to 0, so UploadsDone reads 0 rather
            // than the final total.
            if (RunningUploads.Count == 0)
                TotalUploads = 0;
            else
            {
                // The total is unchanged here, so its setter would not fire; the derived values
                // are announced explicitly.
                RaisePropertyChanged(() => UploadsDone);
                RaisePropertyChanged(() => UploadInProgress);
            }
        }

        /// <summary>
        /// Expects a lambda such as () =&gt; TotalUploads. Only the member name is read, and the
        /// expression is never compiled, so publishing does not call the property getter. A lambda
        /// whose body is not a member access throws ArgumentException.
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            var body = propertyExpression.Body as MemberExpression;

            if (body == null)
            {
                throw new ArgumentException("'propertyExpression' should be a member expression");
            }

            _messenger.Publish(new BackgroundNotificationMessage(this, body.Member.Name));
        }
    }
}
