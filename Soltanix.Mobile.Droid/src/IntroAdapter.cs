/*
 * Pager adapter for the intro slider. Each page is built from the IntroSliderItem layout. It takes
 * the background drawable at the same position in the image ID array, and the header and text from
 * the slider item at that position. The page count comes from the slider items alone, so the ID
 * array needs at least as many entries as there are items. Pages are added to the container when
 * created and removed when destroyed, and the inflated layout itself serves as the page's key
 * object.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Droid
{
    public class IntroAdapter : PagerAdapter
    {
        private List<SliderItemViewModel> _sliderItems;
        private int[] _imgResIDs;
        private Context _context;

        public IntroAdapter(Context context, List<SliderItemViewModel> sliderItems, int[] imgResIDs)
        {
            _context = context;
            _sliderItems = sliderItems;
            _imgResIDs = imgResIDs;
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            var inflater = (LayoutInflater)_context.GetSystemService(Context.LayoutInflaterService);
            // Inflated without a parent; the AddView below is what attaches it to the pager.
            var itemLayout = (LinearLayout)inflater.Inflate(Resource.Layout.IntroSliderItem, null);

            var backgroundLayout = (LinearLayout)itemLayout.FindViewById(Resource.Id.introSliderItem_layout);
            var txtHeader = (TextView)itemLayout.FindViewById(Resource.Id.introSliderItem_txtHeader);
            var txtText = (TextView)itemLayout.FindViewById(Resource.Id.introSliderItem_txtText);

            backgroundLayout.SetBackgroundResource(_imgResIDs[position]);
            txtHeader.Text = _sliderItems[position].Header;
            txtText.Text = _sliderItems[position].Text;

            container.AddView(itemLayout);
            return itemLayout;
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object)
        {
            // This identity check holds because InstantiateItem returns the page view itself as
            // the key.
            return view.Equals(@object);
        }

        public override int Count
        {
            get { return _sliderItems.Count; }
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var view = (View)@object;
            container.RemoveView(view);
        }
    }
}
