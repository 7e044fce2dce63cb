/*
 * Shows and edits one notification setting, which is a mail, push and in-app flag for a single
 * mail type. Created with the parameterless constructor, Init(type) resolves the repository, loads
 * every setting and keeps the one whose type matches. It then refreshes all bindings. Each flag
 * setter writes to the model, posts the whole item through the repository without waiting and
 * raises its change. Type turns the mail type into a display text, and NavigateTo opens a page for
 * the item's type.
 */
namespace Soltanix.Mobile.Core.ViewModels.Items
{
    using System;
    using System.Linq.Expressions;
    using System.Net;
    using System.Threading.Tasks;

    using Cirrious.MvvmCross.ViewModels;

    using Soltanix.Mobile.Core.Data;
    using Soltanix.Mobile.Core.Enumerations;
    using Soltanix.Mobile.Core.Models;
    using Soltanix.Mobile.Core.Resources;
    using Cirrious.CrossCore;
    using System.Collections.Generic;

    public class NotificationSettingViewModel : BaseModelViewModel<NotificationSetting>
    {
        /// <summary>
        /// Comes from the constructor or from LoadData. The flag setters post through it, so it
        /// must be set before any of them changes a value.
        /// </summary>
        private INotificationSettingsRepository _notificationSettingRepository;

        /// <summary>
        /// Leaves both the item and the repository null until Init runs.
        /// </summary>
        public NotificationSettingViewModel() : base(null)
        {
        }

        public NotificationSettingViewModel(NotificationSetting item, INotificationSettingsRepository notificationSettingRepository)
            : base(item)
        {
            this._notificationSettingRepository = notificationSettingRepository;
        }

        protected override void InitFromBundle(IMvxBundle parameters)
        {
            base.InitFromBundle(parameters);
        }

        /// <summary>
        /// Being async void, Init returns at the first await. IsLoading tells views when the load
        /// is finished.
        /// </summary>
        public async void Init(MailType type)
        {
            await this.LoadData(type);
        }

        private async Task LoadData(MailType type)
        {
            this.IsLoading = true;

            // Resolved from the container each time, replacing any repository passed to the
            // constructor.
            this._notificationSettingRepository = Mvx.Resolve<INotificationSettingsRepository>();

            try
            {
                IList<NotificationSetting> items = await this._notificationSettingRepository.Get();
                foreach (NotificationSetting item in items)
                {
                    // If several settings match, the last one wins. If none match, Item keeps its
                    // earlier value, which is null for the parameterless constructor.
                    if (item.Type == type)
                    {
                        this.Item = item;
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Navigation to the login screen happens only when HandleUnauthorizedAccess
                // returns true.
                if (this.HandleUnauthorizedAccess(ex))
                {
                    this.ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }

            // Also reached after either handled exception, so loading ends even when the fetch
            // failed.
            this.IsLoading = false;

            // Raises every property, because Item was replaced without a change event of its own,
            // and Type and the flags all read from it.
            this.RaiseAllPropertiesChanged();
        }

        #region Properties

        public string Type
        {
            get
            {
                if (this.Item == null)
                {
                    // Used while no item is loaded. Mail types without a case below show their
                    // enum name.
                    return CoreResources.Notification;
                }

                switch (this.Item.Type)
                {
                    case MailType.Comment:
                        return CoreResources.CommentNotification;

                    case MailType.Like:
                        return CoreResources.LikeNotification;

                    case MailType.NewFollower:
                        return CoreResources.FollowingNotification;

                    case MailType.NewFriend:
                        return CoreResources.FriendNotification;

                    case MailType.InvitationAccepted:
                        return CoreResources.InvitationAcceptNotification;

                    case MailType.SendShake:
                        return CoreResources.ClipReceived;

                    case MailType.ShakeFinished:
                        return CoreResources.ClipConverted;

                    case MailType.Suggestion:
                        return CoreResources.SuggestNotification;

                    case MailType.FacebookFriendRegistered:
                        return CoreResources.FacebookFriendRegisteredNotification;

                    default:
                        return this.Item.Type.ToString();
                }
            }
        }

        public bool SendMail
        {
            get
            {
                return this.Item.SendMail;
            }

            set
            {
                // Assigning the current value returns here, so no post is sent and no change is
                // raised.
                if (this.Item.SendMail == value)
                {
                    return;
                }

                this.Item.SendMail = value;

                // The post is not awaited, so the change below is raised before the post finishes.
                // The new value stays in the model whatever the post's outcome.
                this.PostItem();

                this.RaisePropertyChanged(() => this.SendMail);
            }
        }

        public bool SendPush
        {
            get
            {
                return this.Item.SendPush;
            }

            set
            {
                if (this.Item.SendPush == value)
                {
                    return;
                }

                this.Item.SendPush = value;

                this.PostItem();

                this.RaisePropertyChanged(() => this.SendPush);
            }
        }

        public bool ShowNotification
        {
            get
            {
                return this.Item.ShowNotification;
            }

            set
            {
                if (this.Item.ShowNotification == value)
                {
                    return;
                }

                this.Item.ShowNotification = value;

                this.PostItem();

                this.RaisePropertyChanged(() => this.ShowNotification);
            }
        }

        /// <summary>
        /// Saves the item; the post is awaited, so its failures reach these catch blocks after it
        /// returns. The setters go on at the first await.
        /// </summary>
        private async void PostItem()
        {
            try
            {
                // Sends the whole item, so every toggle saves all three flags together.
                await this._notificationSettingRepository.Post(this.Item);
            }
            catch (UnauthorizedAccessException ex)
            {
                if (this.HandleUnauthorizedAccess(ex))
                {
                    this.ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }
        }

        protected override void NavigateTo(object parameters)
        {
            // Passes the item's mail type as a "type" parameter, so Item must not be null here.
            this.ShowViewModel<NotificationSettingPageViewModel>(new { type = this.Item.Type });
        }

        #endregion
    }
}
