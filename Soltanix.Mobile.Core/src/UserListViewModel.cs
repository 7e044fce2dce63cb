/*
 * Holds the user view models a page lists, with a flag telling bindings whether the list is empty.
 * Assigning Users raises notices for both properties, and the constructor assigns through that
 * setter.
 */
using Soltanix.Mobile.Core.Services;
using Common.Core.Services;

using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Collections.ObjectModel;

namespace Soltanix.Mobile.Core
{
	public class UserListViewModel : ShBasePageViewModel
	{
        #region Fields
        ObservableCollection<UserViewModel> _users;
        
        public UserListViewModel(IAnalytics analytics, ObservableCollection<UserViewModel> users) : base(analytics)
        {
            Users = users;
        }
        #endregion

        public ObservableCollection<UserViewModel> Users
        {
            get { return _users; }
            set { 
                _users = value; 
                RaisePropertyChanged(() => Users);
                RaisePropertyChanged(() => HasUsers);
            }
        }

        /// <summary>
        /// The count is read on each get. Only replacing the collection raises a notice here; edits
        /// made in place do not.
        /// </summary>
        public bool HasUsers {
            get { return _users.Count > 0; }
        }
    }
}
