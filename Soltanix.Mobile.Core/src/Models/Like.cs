/*
 * Holds a like count, the users who liked, and a single user.
 */
using System.Collections.Generic;

namespace Soltanix.Mobile.Core.Models
{
    public class Like : PersistentModel
    {
        public Like()
        {
        }

        public int LikeCount { get; set; }

        public IList<User> Likes { get; set; }

        public User User { get; set; }
    }
}
