/*
 * Wraps a User model for display, exposing its name, composition count text, image links and
 * follow state to bound views. The follow command asks the repository to delete or create a
 * relation, depending on the current flag. It flips that flag only when the repository reports
 * success. Flipping the flag raises change notifications for every property the view reads from
 * it. Navigating from an item opens the user's profile by id.
 */
using System;
using System.Linq;
using System.Net;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class UserViewModel : BaseModelViewModel<User>
    {
        private readonly IUserRepository _userRepository;

        public UserViewModel(User item, IUserRepository userRepository) : base(item)
        {
            _userRepository = userRepository;
        }

        public int Id
        {
            get { return Item.Id; }
        }

        public string Name
        {
            // Trim drops the stray space when one part is empty or null; FirstName "Ann" with a
            // null LastName formats as "Ann " and returns "Ann".
            get { return string.Format("{0} {1}", Item.FirstName, Item.LastName).Trim(); }
        }

        public int CompositionCount
        {
            get { return Item.CompositionCount; }
        }

        public string CompositionCountText
        {
            get
            {
                // The singular resource is used only when the count is exactly 1; 0 and 2 both
                // take the plural one, with the count as the format argument.
                return string.Format(Item.CompositionCount == 1 ? CoreResources.UserClipCountOne : CoreResources.UserClipCountMany, Item.CompositionCount);
            }
        }

        public bool IsFollowedByCurrentUser
        {
            get
            {
                return Item.IsFollowedByCurrentUser;
            }
            private set
            {
                // Returning early on an unchanged value avoids raising notifications for no
                // change.
                if (Item.IsFollowedByCurrentUser == value) return;
                Item.IsFollowedByCurrentUser = value;
                // The caption and CanFollow read this flag, so they are notified together with it
                // and bound controls refresh.
                RaisePropertyChanged(() => IsFollowedByCurrentUser);
                RaisePropertyChanged(() => FollowUnfollowCommandCaption);
                RaisePropertyChanged(() => CanFollow);
                RaisePropertyChanged(() => IsCurrentUser);
            }
        }

        public bool CanFollow
        {
            get
            {
                // False for the user's own entry and for users already followed.
                return !Item.IsCurrentUser && !Item.IsFollowedByCurrentUser;
            }
        }

        public bool IsCurrentUser
        {
            get
            {
                return Item.IsCurrentUser;
            }
        }

        public string ProfilePictureUrl
        {
            get
            {
                // Takes the first link whose Rel matches exactly, or null when no link matches.
                return
                    Item.Links.Where(l => l.Rel.Equals("ProfilePictureUrl_60")).Select(l => l.Href).FirstOrDefault();
            }
        }

        public string BannerUrl
        {
            get
            {
                return
                    Item.Links.Where(l => l.Rel.Equals("BannerUrl")).Select(l => l.Href).FirstOrDefault();
            }
        }

        public string FollowUnfollowCommandCaption
        {
            get
            {
                return IsFollowedByCurrentUser ? CoreResources.UnFollow : CoreResources.Follow;
            }
        }

        /// <summary>
        /// Deletes the relation if already following, otherwise posts one. If either handler
        /// catches an exception, done stays false and the flag is unchanged.
        /// </summary>
        private async void FollowUnFollow()
        {
            var done = false;
            if (IsFollowedByCurrentUser)
            {
                try
                {
                    done = await _userRepository.DeleteRelation(Item.Id);
                }
                catch (UnauthorizedAccessException e)
                {
                    // Login is shown only when the handler returns true.
                    if (this.HandleUnauthorizedAccess(e))
                    {
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                }
                catch (WebException e)
                {
                    this.HandleWebException(e);
                }
            }
            else
            {
                try
                {
                    done = await _userRepository.PostRelation(Item.Id);
                }
                catch (UnauthorizedAccessException e)
                {
                    if (this.HandleUnauthorizedAccess(e))
                    {
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                }
                catch (WebException e)
                {
                    this.HandleWebException(e);
                }
            }

            // The flag flips only when the server accepted the change.
            if (done)
                IsFollowedByCurrentUser = !IsFollowedByCurrentUser;
        }

        protected override void NavigateTo(object parameters = null)
        {
            // The user's Id is passed as the profileId navigation parameter.
            ShowViewModel<UserProfileViewModel>(new { profileId = Id });
        }

        public ICommand FollowUnFollowCommand
        {
            // Each read of this property builds a new command.
            get { return new MvxCommand(FollowUnFollow); }
        }
    }
}
