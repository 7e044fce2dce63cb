/*
 * An MvvmCross tab activity for BasePageViewModel types. It exposes a typed ViewModel and hides
 * the window title bar.
 */
using Android.App;
using Android.OS;
using Android.Runtime;
using Cirrious.MvvmCross.Droid.Views;
using Common.Core.ViewModels;
using Android.Views;


namespace Common.Droid.Views {
	public abstract class BaseTabbedView<TViewModel> : MvxTabActivity, IBaseView<TViewModel> where TViewModel : BasePageViewModel
	{
		/// <summary>
		/// Casts the untyped base view model; it throws if the assigned model isn't a TViewModel.
		/// </summary>
		public new TViewModel ViewModel {
			get { return (TViewModel) base.ViewModel; }
			set { base.ViewModel = value; }
		}


		protected override void OnCreate(Bundle bundle) {
			// Window features must be requested before any content is set, so this runs ahead of
			// base.OnCreate.
			RequestWindowFeature(WindowFeatures.NoTitle);
			base.OnCreate (bundle);
		}
	}
}
