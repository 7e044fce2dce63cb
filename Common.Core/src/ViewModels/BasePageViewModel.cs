using System.Windows.Input;
using Common.Core.Services;
using Cirrious.MvvmCross.ViewModels;

namespace Common.Core.ViewModels
{
	/// <summary>
	/// Base for page-level view models. It holds the analytics service for subclasses and provides
	/// a command that closes the page.
	/// </summary>
	public abstract class BasePageViewModel : BaseViewModel
	{
		private readonly IAnalytics _analytics;

		protected BasePageViewModel(IAnalytics analytics)
		{
			_analytics = analytics;
		}

		protected IAnalytics Analytics
		{
			get { return _analytics; }
		}

		protected virtual void NavigateBack(object sender)
		{
			Close(this);
		}

		public ICommand NavigateBackCommand
		{
			// The command passes this page as the sender. Subclasses that override NavigateBack
			// change what the command does.
			get { return new MvxCommand(() => NavigateBack(this)); }
		}
	}
}
