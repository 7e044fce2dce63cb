/*
 * Image view whose measured height is a fixed multiple of its width, taken from the heightRatio
 * layout attribute or set in code. A ratio of zero or less falls back to the normal MvxImageView
 * measurement.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Views;

namespace Soltanix.Mobile.Droid.Controls
{
    [Register("soltanix.mobile.droid.controls.dynamicHeightImage")]
    public class DynamicHeightImage : MvxImageView
    {
        #region Fields
        private float _heightRatio;
        #endregion

        #region Constructors

        public DynamicHeightImage(Context context) : base(context)
        {
        }

        public DynamicHeightImage(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var values = context.ObtainStyledAttributes(attrs, Resource.Styleable.DynamicHeightImage);
            // An absent attribute reads as 0, which leaves measurement to the base class.
            var heightRatio = values.GetFloat(Resource.Styleable.DynamicHeightImage_heightRatio, 0.0f);
            SetHeightRatio(heightRatio);
            // The styled attributes must be recycled once they have been read.
            values.Recycle();
        }

        #endregion

        public void SetHeightRatio(float heightRatio)
        {
            // A new layout pass is requested only when the ratio actually changes.
            if (heightRatio != this._heightRatio)
            {
                this._heightRatio = heightRatio;
                RequestLayout();
            }
        }

        public Double getHeightRatio()
        {
            return this._heightRatio;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {

            if (this._heightRatio > 0.0)
            {
                int widthMeasureSpecSize = MeasureSpec.GetSize(widthMeasureSpec);

                // The height ignores heightMeasureSpec entirely. For example, width 401 with ratio
                // 0.75 gives 300.75, which the cast truncates to 300.
                int newHeight = (int)(widthMeasureSpecSize * this._heightRatio);
                SetMeasuredDimension(widthMeasureSpecSize, newHeight);
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }

        }
    }
}
