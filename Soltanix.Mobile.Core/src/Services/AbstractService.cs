/*
 * Declares two service contracts: an account service that loads and exposes the current Account,
 * and the background notification service, implemented by AbstractBackgroundNotificationService,
 * which covers the notification count, marking notifications read and upload progress.
 */
using System.Threading.Tasks;

using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core.Services
{
    public interface IAccountService
    {
        Task Load();

        Models.Account Account { get; }
    }

    public interface IBackgroundNotificationService
    {
        int NotificationCount { get; }

        Task<System.Collections.Generic.List<Notification>> GetNotifications(int count = 99);

        Task<bool> MarkNotificationRead(int id);

        Task<bool> MarkAllNotificationsRead(System.Collections.Generic.List<Notification> notifications);

        System.Collections.Generic.List<UploadTask> RunningUploads{get;}

        int TotalUploads { get; }

        int UploadsDone { get; }

        bool UploadInProgress { get; }

        /// <summary>
        /// In AbstractBackgroundNotificationService, the total resets only after every added task
        /// has been passed to FinishUploadTask.
        /// </summary>
        void AddUploadTask (UploadTask task);

        void FinishUploadTask (UploadTask task);
    }
}
