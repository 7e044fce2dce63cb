/*
 * Base item view model that holds one model instance and exposes a navigate command. The command
 * does nothing unless a subclass overrides NavigateTo.
 */
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Models;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public abstract class BaseModelViewModel<TModel> : BaseViewModel
        where TModel : BaseModel
    {
        private TModel _item;

        protected BaseModelViewModel(TModel item)
        {
            _item = item;
        }

        protected TModel Item { get { return _item; } set { SetProperty(ref _item, value); } }

        /// <summary>
        /// Only PersistentModel items can be new, and only while their Id is 0; any other model
        /// type reads as not new.
        /// </summary>
        public virtual bool IsNew { get { var persistentItem = _item as PersistentModel; return persistentItem == null ? false : persistentItem.Id == 0; } }

        #region Commands 

        public ICommand NavigateToCommand { get { return new MvxCommand(() => NavigateTo()); } }

        protected virtual void NavigateTo(object parameters = null)
        {
        }

        #endregion
    }
}
