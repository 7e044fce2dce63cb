using Common.Core.ViewModels;

namespace Common.Droid.Views {
	/// <summary>
	/// An activity that shows a page view model of type TViewModel.
	/// </summary>
	public interface IBaseView<TViewModel> where TViewModel : BasePageViewModel
	{
		TViewModel ViewModel { get; set; }
	}
}
