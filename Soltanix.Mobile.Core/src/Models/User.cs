using System.Collections.Generic;

namespace Soltanix.Mobile.Core.Models
{
    using Common.Core.Services;
    using Newtonsoft.Json;
    using Soltanix.Mobile.Core.Enumerations;
    using Soltanix.Mobile.Core.Services;

    /// <summary>
    /// A user as returned by the service, with links and relation flags relative to the signed-in
    /// user.
    /// </summary>
    public class User : PersistentModel, IContainsLinks
    {
        public User()
        {

        }

        /// <summary>
        /// Gets or sets the first name.
        /// </summary>
        /// <value>The first name.</value>
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name.
        /// </summary>
        /// <value>The last name.</value>
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the composition count.
        /// </summary>
        /// <value>The composition count.</value>
        public int CompositionCount { get; set; }

        /// <summary>
        /// Gets or sets the links.
        /// </summary>
        /// <value>The links.</value>
        public ICollection<LinkModel> Links { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is followed by current user.
        /// </summary>
        /// <value><c>true</c> if this instance is followed by current user; otherwise, <c>false</c>.</value>
        public bool IsFollowedByCurrentUser { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is current user.
        /// </summary>
        /// <value><c>true</c> if this instance is current user; otherwise, <c>false</c>.</value>
        public bool IsCurrentUser { get; set; }
    }
}
