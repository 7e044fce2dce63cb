/*
 * Wraps one model item for display and editing, with commands that save it, delete it or open its
 * detail page. Saving validates first, posts the item to the repository and then closes the owning
 * page view model. Deleting skips validation. Setting Item raises change notifications for every
 * property derived from it.
 */
using System;
using System.Windows.Input;
using Common.Core.Data;
using Common.Core.Models;
using Cirrious.MvvmCross.ViewModels;

namespace Common.Core.ViewModels
{
	public class BaseModelViewModel<T> : BaseViewModel
		where T : IBaseModel, new()
	{
		private T _item;
		private readonly BasePageViewModel _pageViewModel;
		private readonly IRepository<T> _repository;
		private readonly Type _detailPageViewModelType;

		public BaseModelViewModel(T item, BasePageViewModel pageViewModel, IRepository<T> repository, Type detailPageViewModelType = null)
		{
			_repository = repository;
			_detailPageViewModelType = detailPageViewModelType;
			_item = item;
			_pageViewModel = pageViewModel;
		}

		protected IRepository<T> Repository
		{
			get { return _repository; }
		}

		public T Item
		{
			get { return _item; }
			set
			{
				_item = value;
				RaisePropertyChanged(() => Item);
				RaisePropertyChanged(() => ItemIsNew);
				RaisePropertyChanged(() => IsValid);
				RaisePropertyChanged(() => ValidationResult);
			}
		}

		public bool ItemIsNew
		{
			// An Id of zero marks an item that the repository has not stored yet.
			get { return _item.Id == 0; }
		}

		public bool IsValid
		{
			get
			{
				return base.IsValid && Item.IsValid;
			}
		}

		public override bool Validate()
		{
			// The item is validated only when the base check passes. If the item fails, its
			// ValidationResult is copied over and notifications fire so bindings refresh.
			if (base.Validate() && (!Item.Validate()))
			{
				ValidationResult = Item.ValidationResult;
				RaisePropertyChanged(() => ValidationResult);
				RaisePropertyChanged(() => IsValid);
			}
			
			return IsValid;
		}

		protected async virtual void Save()
		{
			if (Validate())
			{
				await _repository.Post(Item);
				// Closing waits for the post to finish, so the page is left only after the item is
				// sent.
				NavigateBack();	
			}
		}

		protected async virtual void Delete()
		{
			await _repository.Delete(Item);
			NavigateBack();
		}

		protected virtual void NavigateTo()
		{
			// Sends the item's Id, as the parameter "id", to the detail view model type given at
			// construction.
			ShowViewModel(_detailPageViewModelType, new { id = Item.Id });
		}

		protected virtual void NavigateBack()
		{
			// Closes the owning page view model, not this item wrapper.
			Close(_pageViewModel);
		}

		public ICommand NavigateToCommand
		{
			// Each read of this property builds a new command.
			get { return new MvxCommand(NavigateTo); }
		}

		public ICommand SaveCommand
		{
			get { return new MvxCommand(Save); }
		}

		public ICommand DeleteCommand
		{
			get { return new MvxCommand(Delete); }
		}
	}
}
