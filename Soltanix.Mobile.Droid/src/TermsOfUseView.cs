/*
 * Portrait, no-history activity that shows terms-of-use HTML in a WebView, bound to the view
 * model's HtmlContent.
 */
using Android.App;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Droid.Views;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	[Activity(Label="TermsOfUseView", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait, NoHistory=true)]
	public class TermsOfUseView : SoltanixBaseView<TermsOfUseViewModel>
	{
		protected Android.Webkit.WebView _webView;
		private string _htmlContent;
		public TermsOfUseView()
		{
		}
		public string HtmlContent {
			get { return _htmlContent; }
			set { 
				// The HTML is stored whether or not the WebView exists, but it is loaded only once
				// the WebView has been found.
				if (_webView != null)
					_webView.LoadData(value, "text/html; charset=UTF-8", null);

				_htmlContent = value;
			}
		}
		protected override void OnViewModelSet ()
		{
			base.OnViewModelSet ();

			// Set view
			SetContentView (Resource.Layout.termsofuseview);

			//Bind view to viewModel
			var bindingSet = this.CreateBindingSet<TermsOfUseView, TermsOfUseViewModel> ();

			// The WebView is found before Apply, so the binding's first value is loaded into it
			// and not just stored.
			_webView = FindViewById<Android.Webkit.WebView> (Resource.Id.webView);

			// LoadData receives the HTML with a UTF-8 content type and a null encoding.
			bindingSet.Bind (this).For (v => v.HtmlContent).To (vm => vm.HtmlContent);

			bindingSet.Apply ();
		}
	}
}
