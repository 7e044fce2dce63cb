using Android.App;
using Android.Content.PM;
using Android.Webkit;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.BindingContext;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Droid.Views
{
    /// <summary>
    /// Settings screen, locked to portrait like most screens here. The tablet layout shows the
    /// active page beside the links, through the layout of that page's own screen.
    /// </summary>
    [Activity(Label = "soltanix", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsView : SoltanixBaseView<SettingsViewModel>
    {
        private FrameLayout _page;
        private MvxAndroidBindingContext _pageBindingContext;
        private WebView _webView;
        private ISettingsViewModel _activePage;
        private string _htmlContent;

        public ISettingsViewModel ActivePage
        {
            get { return _activePage; }
            set
            {
                _activePage = value;
                _page.RemoveAllViews();
                if (_pageBindingContext != null)
                    _pageBindingContext.ClearAllBindings();

                if (value == null)
                    return;

                // AccountViewModel shows Resource.Layout.AccountView, bound to the page.
                var name = value.GetType().Name;
                var layoutId = (int) typeof (Resource.Layout).GetField(name.Substring(0, name.Length - "Model".Length)).GetValue(null);
                _pageBindingContext = new MvxAndroidBindingContext(this, null, value);
                _pageBindingContext.BindingInflate(layoutId, _page, true);
                _webView = _page.FindViewById<WebView>(Resource.Id.webView);
            }
        }

        /// <summary>
        /// The terms and privacy pages show their HTML in the page's web view, as their own
        /// screens do.
        /// </summary>
        public string HtmlContent
        {
            get { return _htmlContent; }
            set
            {
                if (_webView != null)
                    _webView.LoadData(value, "text/html; charset=UTF-8", null);

                _htmlContent = value;
            }
        }

        protected override void OnViewModelSet()
        {
            base.OnViewModelSet();

            // Only the tablet layout has the page; phones open each page as a screen of its own.
            _page = FindViewById<FrameLayout>(Resource.Id.settings_page);
            if (_page == null)
                return;

            var bindingSet = this.CreateBindingSet<SettingsView, SettingsViewModel>();
            bindingSet.Bind(this).For(v => v.ActivePage).To(vm => vm.ActivePage);
            bindingSet.Bind(this).For(v => v.HtmlContent).To("ActivePage.HtmlContent");
            bindingSet.Apply();
        }
    }
}
