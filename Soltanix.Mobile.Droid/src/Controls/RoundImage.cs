using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Java.Lang;

namespace Soltanix.Mobile.Droid.Controls
{
    [Register("soltanix.mobile.droid.controls.roundImage")]
    public class RoundImage : MvxImageView
    {
        public RoundImage(Context context) : base(context) {}

        public RoundImage(Context context, IAttributeSet attrs) :base(context, attrs) {}

        /// <summary>
        /// Each draw renders the drawable into a new bitmap and draws it cropped to a circle.
        /// </summary>
        protected override void OnDraw(Canvas canvas) 
        {

            Drawable drawable = this.Drawable;

            if (drawable == null) 
                return;

            if (Width == 0 || Height == 0) 
                return; 

            Bitmap b = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
            Canvas c = new Canvas(b);
            drawable.SetBounds(0, 0, c.Width, c.Height);
            drawable.Draw(c);

            // Width is used as both sides, so a taller view is drawn square and cut off at the
            // bottom.
            Bitmap roundBitmap =  getCroppedBitmap(b, Width);
            canvas.DrawBitmap(roundBitmap, 0, 0, null);
        }

        /// <summary>
        /// Scales bmp to radius by radius, then keeps only the pixels inside a circle; the argument
        /// is the diameter, despite its name.
        /// </summary>
        public static Bitmap getCroppedBitmap(Bitmap bmp, int radius) {
            Bitmap sbmp;

            if (bmp.Width != radius || bmp.Height != radius) 
                sbmp = Bitmap.CreateScaledBitmap(bmp, radius, radius, false);
            else 
                sbmp = bmp;

            Bitmap output = Bitmap.CreateBitmap(sbmp.Width , sbmp.Height , Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(output);

            Paint paint = new Paint();
            Rect rect = new Rect(0, 0, sbmp.Width , sbmp.Height );

            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            paint.Dither = true;
            canvas.DrawARGB(0, 0, 0, 0);

            paint.Color = Color.ParseColor("#BAB399");
            // The circle is the mask; SrcIn then keeps bitmap pixels only where it was drawn.
            canvas.DrawCircle(sbmp.Width / 2 + 0.7f, sbmp.Height / 2 + 0.7f, sbmp.Width / 2 + 0.1f , paint);
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
            canvas.DrawBitmap(sbmp, rect, rect, paint);

            return output;
        }
    }
}
