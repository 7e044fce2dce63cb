using System.Windows.Input;
using Common.Core.Services;
using Cirrious.MvvmCross.ViewModels;

namespace Common.Core.ViewModels
{
	public abstract class BasePageViewModel : BaseViewModel
	{
		private readonly IAnalytics _analaytics;

		/// <summary>
		/// The tracker is held for subclasses to report usage through.
		/// </summary>
		protected BasePageViewModel(IAnalytics analaytics)
		{
			_analaytics = analaytics;
		}

		protected IAnalytics Analaytics
		{
			get { return _analaytics; }
		}

		protected virtual void NavigateBack(object sender)
		{
			// The sender argument is ignored; this page always closes itself.
			Close(this);
		}

		public ICommand NavigateBackCommand
		{
			get { return new MvxCommand(() => NavigateBack(this)); }
		}
	}
}
