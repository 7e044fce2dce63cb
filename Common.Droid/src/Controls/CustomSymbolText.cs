/*
 * A TextView that loads its typeface from the asset named by the customFont XML attribute. It uses
 * the same steps as the custom font button, but passes no default style attribute. Load failures
 * are logged and the view keeps its current font.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Java.Net;

namespace Common.Droid.Controls {
	[Register ("common.droid.controls.customSymbolText")]
	public class CustomSymbolText : Android.Widget.TextView {
		private const string Tag = "CustomSymbolText";

		protected CustomSymbolText (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {
		}

		public CustomSymbolText (Context context) : this (context, null) {}
		/// <summary>
		/// A defStyle of 0 means no default style attribute is applied beyond the view's own.
		/// </summary>
		public CustomSymbolText (Context context, IAttributeSet attrs) : this (context, attrs, 0) {}
		public CustomSymbolText (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle) {
			var styledAttributes = context.ObtainStyledAttributes (attrs, Resource.Styleable.CustomFonts);
			var fontName = styledAttributes.GetString (Resource.Styleable.CustomFonts_customFont);
			SetCustomFont (fontName);
			// The styled attributes must be recycled after the font name is read and before they
			// go out of scope.
			styledAttributes.Recycle ();

		}

		public void SetCustomFont (string asset) {
			Typeface tf = null;
			try {
				tf = Typeface.CreateFromAsset (Context.Assets, asset);
			} catch (Exception e) {
				Android.Util.Log.Error (Tag, string.Format ("Could not get Typeface: {0} Error: {1}", asset, e));
				return;
			}

			if (tf == null)
				return;

			// Carries over the current style, for example italic, onto the new font family; Normal
			// is used when nothing is set.
			var style = TypefaceStyle.Normal;
			if (Typeface != null)
				style = Typeface.Style;

			SetTypeface (tf, style);
		}
	}
}
