/*
 * Activity that shows privacy HTML in a WebView; the view model's HtmlContent is bound to this
 * view's HtmlContent.
 */
using Android.App;
using Cirrious.MvvmCross.Binding.BindingContext;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	[Activity(Label="soltanix", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait, NoHistory=true)]
	public class PrivacyView : SoltanixBaseView<PrivacyViewModel>
	{
		protected Android.Webkit.WebView _webView;
		private string _htmlContent;
		public PrivacyView()
		{
		}
		public string HtmlContent {
			get { return _htmlContent; }
			// A value set before the WebView is found is only stored; the binding is applied after
			// _webView is assigned, so bound values do reach the WebView.
			set { 
				if (_webView != null)
					_webView.LoadData(value, "text/html; charset=UTF-8", null);

				_htmlContent = value;
			}
		}
		protected override void OnViewModelSet ()
		{
			base.OnViewModelSet ();

			// Set view
			SetContentView (Resource.Layout.privacyview);

			//Bind view to viewModel
			var bindingSet = this.CreateBindingSet<PrivacyView, PrivacyViewModel> ();

			_webView = FindViewById<Android.Webkit.WebView> (Resource.Id.webView);

			bindingSet.Bind (this).For (v => v.HtmlContent).To (vm => vm.HtmlContent);

			bindingSet.Apply ();
		}
	}
}
