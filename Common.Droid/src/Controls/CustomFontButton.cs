/*
 * A Button whose font comes from an asset named by the customFont layout attribute. The
 * three-argument constructor reads that attribute and hands it to SetCustomFont. If the font can't
 * be loaded, SetCustomFont logs the error and keeps the default font. When it does load, the
 * button's current style, such as bold, is kept.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Common.Droid;

namespace Common.Droid.Controls {
	[Register ("common.droid.controls.customFontButton")]
	public class CustomFontButton : Android.Widget.Button {

		private const string Tag = "Button";

		protected CustomFontButton (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {
		}
		public CustomFontButton (Context context) : this (context, null) {}
		/// <summary>
		/// Falls back to the platform button style, so the widget still looks like a standard
		/// button when the layout gives no style.
		/// </summary>
		public CustomFontButton (Context context, IAttributeSet attrs) : this (context, attrs, Android.Resource.Attribute.ButtonStyle) {}
		public CustomFontButton (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
			var styledAttributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomFonts);
			var fontName = styledAttributes.GetString(Resource.Styleable.CustomFonts_customFont);
			SetCustomFont(fontName);
			// Recycle hands the TypedArray back to the system, so it must come after the last
			// attribute read.
			styledAttributes.Recycle();
		}

		public void SetCustomFont(string asset) {
			Typeface tf = null;
			try {
				tf = Typeface.CreateFromAsset(Context.Assets, asset);
			} 
			catch (Exception e) {
				Log.Error(Tag, string.Format("Could not get Typeface: {0} Error: {1}", asset, e));
				return;
			}

			if(tf == null)
				return;

			// Only the font family changes. For example, a bold button stays bold, and Normal is
			// used when no typeface is set yet.
			var style = TypefaceStyle.Normal;
			if(Typeface != null)
				style = Typeface.Style;

			SetTypeface(tf, style);
		}
	}
}
