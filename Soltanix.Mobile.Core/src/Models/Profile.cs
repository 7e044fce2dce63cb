namespace Soltanix.Mobile.Core.Models
{
    using System.Collections.ObjectModel;

    /// <summary>
    /// Profile page data: the user, counts and lists of followers, following and clips.
    /// </summary>
    public class Profile : BaseModel
    {
        public Profile()
        {

        }

        /// <summary>
        /// Gets or sets the user profile.
        /// </summary>
        /// <value>The user profile.</value>
        public User UserProfile { get; set; }

        /// <summary>
        /// Gets or sets the composition count.
        /// </summary>
        /// <value>The composition count.</value>
        public int ActualCompositionCount { get; set; }

        /// <summary>
        /// Gets or sets the follower list.
        /// </summary>
        /// <value>The follower list.</value>
        public ObservableCollection<User> FollowerList { get; set; }

        /// <summary>
        /// Gets or sets the follower count.
        /// </summary>
        /// <value>The follower count.</value>
        public int FollowerCount { get; set; }

        /// <summary>
        /// Gets or sets the following list.
        /// </summary>
        /// <value>The following list.</value>
        public ObservableCollection<User> FollowingList { get; set; }

        /// <summary>
        /// Gets or sets the following count.
        /// </summary>
        /// <value>The following count.</value>
        public int FollowingCount { get; set; }

        public ObservableCollection<Composition> CompositionList { get; set; }

        /// <summary>
        /// Set on the model itself; the view can use it to tell the own profile from others.
        /// </summary>
        public bool IsCurrentUser { get; set; }

        public bool CanFollow { get; set; }
    }
}
