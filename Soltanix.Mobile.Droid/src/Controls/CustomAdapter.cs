/*
 * List adapter that makes each row a CustomListViewItem rather than the default bindable view,
 * passing it the context, the binding context's layout inflater, the row's data item and the
 * template id.
 */
using Android.Content;
using Cirrious.MvvmCross.Binding.BindingContext;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Controls
{
    public class CustomAdapter : MvxAdapter
    {
        public CustomAdapter(Context context)
            : base(context)
        {
        }

        protected override IMvxListItemView CreateBindableView(object dataContext, int templateId)
        {
            return new CustomListViewItem(Context, this.BindingContext.LayoutInflater, dataContext, templateId);
        }
    }
}
