/*
 * Grid view that measures to the full height of all its rows, so the grid lays out all its content
 * rather than only the part that fits a limited height.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace Soltanix.Mobile.Droid.Controls
{
    [Register("soltanix.mobile.droid.controls.dynamicHeightGridView")]
    public class DynamicHeightGridView : MvxGridView
    {
        public DynamicHeightGridView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Int32.MaxValue >> 2 is the largest size a measure spec can hold, because its top two
            // bits store the mode; AtMost with that size lets the grid take as much height as its
            // content needs.
            int expandSpec = MeasureSpec.MakeMeasureSpec(Int32.MaxValue >> 2, MeasureSpecMode.AtMost);
            base.OnMeasure(widthMeasureSpec, expandSpec);
        }
    }
}
