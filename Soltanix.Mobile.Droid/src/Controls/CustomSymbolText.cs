/*
 * A TextView that reads a typeface attribute from its XML and loads the font file of that name
 * from the app's assets, keeping the view's current style. If loading fails, the error is logged
 * and the existing typeface stays.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Soltanix.Mobile.Droid.Controls
{
	[Register("soltanix.mobile.droid.controls.customSymbolText")]
	public class CustomSymbolText: TextView
	{
		private const string Tag = "CustomSymbolText";

		protected CustomSymbolText(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		public CustomSymbolText(Context context) :
			this(context, null)
		{
		}

		public CustomSymbolText(Context context, IAttributeSet attrs) :
			this(context, attrs, 0)
		{
		}

		public CustomSymbolText(Context context, IAttributeSet attrs, int defStyle) :
			base(context, attrs, defStyle)
		{
			var attributes = context.ObtainStyledAttributes(attrs, Resource.Styleable.CustomFonts);
			string fontName = attributes.GetString(Resource.Styleable.CustomFonts_typeface);

			SetCustomFont(fontName);
			// Returns the typed array for reuse, so no attribute may be read from it after this
			// call.
			attributes.Recycle();
		}

		public void SetCustomFont(string asset)
		{
			Typeface typeface;
			try
			{
				typeface = Typeface.CreateFromAsset(Context.Assets, asset);
			}
			catch (Exception e)
			{
				Log.Error(Tag, string.Format("Could not get Typeface: {0} Error: {1}", asset, e));
				return;
			}

			if (typeface == null)
				return;

			// The current typeface's style, such as bold, carries over to the new font; when no
			// typeface is set, Normal is used.
			var style = TypefaceStyle.Normal;
			if (Typeface != null)
				style = Typeface.Style;
			SetTypeface(typeface, style);
		}
	}
}
