/*
 * Item view model that pairs one model with its repository. SaveCommand validates the item and
 * then posts it, and DeleteCommand deletes it. After either call succeeds, the owning page view
 * model is closed. NavigateToCommand opens the detail view model type given at construction.
 * Replacing Item re-raises the derived properties so bound views refresh.
 */
using System;
using System.Linq;
using System.Net;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Utils;
using Common.Core.ViewModels;
using FluentValidation;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Windows.Input;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class PersistentModelViewModel<TModel> : BaseModelViewModel<TModel>
        where TModel : BaseModel, IBaseModel, new()
    {
        protected readonly IBaseModelRepository<TModel> Repository;

        private readonly BasePageViewModel _pageViewModel;
        private readonly Type _detailPageViewModelType;

        public PersistentModelViewModel(TModel item, BasePageViewModel pageViewModel, IBaseModelRepository<TModel> repository, Type detailPageViewModelType = null)
            : base(item)
        {
            Repository = repository;
            _detailPageViewModelType = detailPageViewModelType;

            _pageViewModel = pageViewModel;
        }

        /// <summary>
        /// Hides the base Item to make it public and to notify ItemIsNew, ItemIsValid and
        /// ItemErrors, which are computed from the item and raise no changes of their own.
        /// </summary>
        public new TModel Item
        {
            get { return base.Item; }
            set
            {
                base.Item = value;

                RaisePropertyChanged(() => Item);
                RaisePropertyChanged(() => ItemIsNew);
                RaisePropertyChanged(() => ItemIsValid);
                RaisePropertyChanged(() => ItemErrors);
            }
        }

        public bool ItemIsNew
        {
            // Reads Id from the item itself, unlike the base IsNew, which first requires a
            // PersistentModel.
            get { return Item.Id == default(int); }
        }

        public bool ItemIsValid
        {
            get { return Item.IsValid; }
        }

        public ObservableDictionary<String, String> ItemErrors
        {
            get
            {
                // A property with several errors shows its first one.
                var errors = Item.ValidationResult.Errors.GroupBy(i => i.PropertyName).ToDictionary(g => g.Key, g => g.First().ErrorMessage);
                // A new dictionary is built on each read. For example, errors Email "a", Email "b"
                // and Name "c" give Email "a" and Name "c".
                return new ObservableDictionary<String, String>(errors);
            }
        }

        #region Commands

        protected virtual async void Save()
        {
            if (Item.Validate())
            {
                try
                {
                    // NavigateBack runs only if Post completes; when one of the caught exceptions
                    // occurs, the page stays open.
                    await Repository.Post(Item);

                    NavigateBack();
                }
                catch (UnauthorizedAccessException ex)
                {
                    if (this.HandleUnauthorizedAccess(ex))
                        ShowViewModel<LoginRegisterViewModel>();
                }
                catch (WebException ex)
                {
                    this.HandleWebException(ex);
                }
            }
            else
            {
                // Re-raised so that views read the errors that Validate left on the item.
                RaisePropertyChanged(() => ItemIsValid);
                RaisePropertyChanged(() => ItemErrors);
            }
        }

        protected virtual async void Delete()
        {
            try
            {
                await Repository.Delete(Item);

                NavigateBack();
            }
            catch (UnauthorizedAccessException ex)
            {
                if (this.HandleUnauthorizedAccess(ex))
                    ShowViewModel<LoginRegisterViewModel>();
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }
        }

        protected override void NavigateTo(object parameters = null)
        {
            // With no parameters, the detail page gets the item's id; for example, an item with Id
            // 42 is passed as id = 42.
            ShowViewModel(_detailPageViewModelType, parameters ?? new { id = Item.Id });
        }

        protected virtual void NavigateBack()
        {
            // Closes the page view model that owns this item, not this item view model.
            Close(_pageViewModel);
        }

        public ICommand SaveCommand
        {
            // Each read of this property creates a new command instance.
            get { return new MvxCommand(Save); }
        }

        public ICommand DeleteCommand
        {
            get { return new MvxCommand(Delete); }
        }

        #endregion
    }
}
