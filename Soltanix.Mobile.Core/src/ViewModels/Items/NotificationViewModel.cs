/*
 * Presents one notification: a localized message chosen by its NotificationType, a relative
 * creation time, and a UserViewModel for the sender. Selecting it navigates either to the sender's
 * profile or to the related composition. It then asks the background notification service to mark
 * the notification read.
 */
using System;
using System.Collections.Generic;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Utils;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Cirrious.CrossCore;
using Common.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class NotificationViewModel : BaseModelViewModel<Models.Notification>
    {
        private readonly IBackgroundNotificationService _notificationService;
        private readonly ISettings _settings;
        private readonly ShBasePageViewModel _mainViewModel;

        internal Models.Notification Notification { get { return Item; } }

        /// <summary>
        /// Built once by SetupTranslation in the constructor; Message reads it to turn a MailType
        /// into resource text.
        /// </summary>
        private Dictionary<MailType, string> _notificationTypes;
        public UserViewModel User { get; private set; }

        public string TimeAgo
        {
            // CreationDate is treated as UTC and shown as elapsed time, with wording from
            // CoreResources.
            get { return Item.CreationDate.TimeAgoUtc(typeof(CoreResources)); }
        }

        public NotificationViewModel(Models.Notification item, IBackgroundNotificationService notificationService, ShBasePageViewModel mainViewModel)
            : base(item)
        {
            _notificationService = notificationService;
            // The sender is wrapped with an IUserRepository resolved from the Mvx container.
            User = new UserViewModel(item.FromUser, Mvx.Resolve<IUserRepository>());
            _settings = Mvx.Resolve<ISettings>();
            _mainViewModel = mainViewModel;

            SetupTranslation();
        }

        private void SetupTranslation()
        {
            try
            {
                // Nine MailType values have resource strings; any other type falls through to the
                // fallback text in Message.
                _notificationTypes = new Dictionary<MailType, string>
                                         {
                                             {MailType.Comment, ModelResources.CommentNotification},
                                             {MailType.Like, ModelResources.LikeNotification},
                                             {MailType.NewFollower, ModelResources.FollowingNotification},
                                             {MailType.NewFriend, ModelResources.FriendNotification},
                                             {MailType.InvitationAccepted, ModelResources.InvitationAcceptNotification},
                                             {MailType.SendShake, ModelResources.ClipReceived},
                                             {MailType.ShakeFinished, ModelResources.ClipConverted},
                                             {MailType.Suggestion, ModelResources.SuggestNotification},
                                             {MailType.FacebookFriendRegistered, ModelResources.FacebookFriendRegisteredNotification},
                                         };
            }
            catch (Exception)
            {
                throw;
            }
        }

        public string Message
        {
            get
            {
                // Example: a type missing from the map yields "unknown Notification type:"
                // followed by the enum value's name.
                if (_notificationTypes != null && _notificationTypes.ContainsKey(Item.NotificationType))
                    return _notificationTypes[Item.NotificationType];
                else
                    return "unknown Notification type:" + Item.NotificationType;
            }
        }

        protected override void NavigateTo(object parameters = null)
        {
            // On tablets, the main view model first navigates back before the new view is shown.
            if (_settings.IsTablet)
            {
                _mainViewModel.NavigateBackCommand.Execute(null);
            }

            // A CompositionId of 0 means the notification has no composition, so the sender's
            // profile is opened using FromUser.Id.
            if (Item.CompositionId == 0)
            {
                ShowViewModel<UserProfileViewModel>(new { profileId = Item.FromUser.Id });
            }
            else
            {
                ShowViewModel<CompositionDetailViewModel>(new { id = Item.CompositionId });
            }
            try
            {
                // Marking as read comes after navigation is requested, and its failures are
                // handled here without undoing that navigation.
                _notificationService.MarkNotificationRead(Item.Id);
            }
            catch (System.UnauthorizedAccessException e)
            {
                if (this.HandleUnauthorizedAccess(e)) ShowViewModel<LoginRegisterViewModel>();
            }
            catch (System.Net.WebException e)
            {
                this.HandleWebException(e);
            }
        }
    }
}
