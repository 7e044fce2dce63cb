/*
 * Wraps one comment for display. The author view model is built once at construction with a user
 * repository resolved from the Mvx container, while Text and TimeAgo read the comment again each
 * time they are accessed.
 */
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class CommentViewModel : BaseModelViewModel<Comment>
    {
        public CommentViewModel(Comment item) : base(item)
        {
            User = new UserViewModel(item.User, Mvx.Resolve<IUserRepository>());
        }

        public UserViewModel User { get; private set; }
        public string Text { get { return Item.Text; } }
        /// <summary>
        /// Recomputed on each read from the UTC creation date, passing CoreResources as the
        /// resource type.
        /// </summary>
        public string TimeAgo { get { return Item.CreationDate.TimeAgoUtc(typeof (CoreResources)); } }
    }
}
