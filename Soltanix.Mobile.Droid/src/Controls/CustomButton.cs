/*
 * A Button that loads a font from the app's assets and applies it while keeping its current bold
 * or italic style. The font file can be named by the customFont attribute in XML or passed in
 * code. The public constructors chain down to the styled one, which reads that attribute and hands
 * it to SetCustomFont. A font that cannot be loaded is logged, and the button keeps the typeface
 * it already had.
 */
using System;
using System.Text;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Soltanix.Mobile.Droid.Controls
{
    /// <summary>
    /// Registers the class under this Java name, so layouts can refer to it by that name.
    /// </summary>
    [Android.Runtime.Register("soltanix.mobile.droid.controls.customButton")]
    public class CustomButton : Button
    {
        private const string Tag = "CustomButton";

        /// <summary>
        /// The Xamarin runtime uses this constructor when it wraps an existing Java instance; it
        /// reads no attributes and sets no font.
        /// </summary>
        protected CustomButton(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CustomButton(Context context) : this(context, null)
        {
        }

        public CustomButton(Context context, IAttributeSet attrs) : this(context, attrs, Android.Resource.Attribute.ButtonStyle)
        {
        }

        public CustomButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            TypedArray array = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomFonts);
            string asset = array.GetString(Resource.Styleable.CustomFonts_customFont);
            SetCustomFont(asset);
            // The font name has already been read, so the TypedArray can go back to the pool for
            // reuse.
            array.Recycle();
        }

        public void SetCustomFont(string asset)
        {
            Typeface typeface = null;
            try
            {
                typeface = Typeface.CreateFromAsset(this.Context.Assets, asset);
            }
            catch (Exception e)
            {
                Android.Util.Log.Error(Tag, string.Format("Could not get Typeface: {0} Error: {1}", asset, e));
                return;
            }

            if (typeface == null)
                return;

            // The existing style, bold or italic, is carried over to the new typeface, with Normal
            // as the style when none is set.
            TypefaceStyle style = TypefaceStyle.Normal;
            if (Typeface != null)
                style = this.Typeface.Style;

            SetTypeface(typeface, style);
        }
    }
}
