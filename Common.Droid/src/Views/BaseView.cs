using System;
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Runtime;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Views;
using Common.Core.ViewModels;
using Android.Views;

namespace Common.Droid.Views {
	/// <summary>
	/// Layouts are looked up by name on this type; an app can point it at its own Resource.Layout.
	/// </summary>
	public static class BaseView {
		public static Type ResourceType = typeof(Resource.Layout);
	}

	/// <summary>
	/// Base view that uses MvvmCross
	/// The content view is set by convention when the ViewModel is set
	/// <para />
	/// ViewModel:SomeNameViewModel -> View: SomeNameView
	/// ContentView.Resource.Layout.SomeNameView
	/// </summary>
	/// <typeparam name="TViewModel">Type of ViewModel assigned to activity</typeparam>
	public abstract class BaseView<TViewModel> : MvxActivity, IBaseView<TViewModel>
		where TViewModel : BasePageViewModel
	{
		public new TViewModel ViewModel 
		{
			get { return (TViewModel) base.ViewModel; }
			set { base.ViewModel = value; }
		}

		protected override void OnCreate (Bundle bundle) {
			// Must run before base.OnCreate, which can set the content view through
			// OnViewModelSet.
			RequestWindowFeature(WindowFeatures.NoTitle);
			base.OnCreate (bundle);
		}

		/// <summary>
		/// Example: LoginViewModel loads Resource.Layout.LoginView. The last five characters are
		/// always cut, and a name shorter than five throws.
		/// </summary>
		protected override void OnViewModelSet() {
			// Convention set for content view
			var viewModelName = ViewModel.GetType().Name;

			// Remove the Model at the end
			var layoutName = viewModelName.Substring(0,
				viewModelName.Length - "Model".Length);

			// Only a public static int field counts; a missing layout throws
			// InvalidOperationException.
			var fieldInfo = BaseView.ResourceType.GetField(layoutName,
				BindingFlags.Static | BindingFlags.Public);
			if (fieldInfo != null &&
				fieldInfo.FieldType.Name == typeof (Int32).Name &&
				fieldInfo.IsStatic) {
				var layoutId = (int) fieldInfo.GetValue(null);
				SetContentView(layoutId);
			}
			else
				throw new InvalidOperationException(string.Format("No content View found for {0}", layoutName));
		}
	}
}
