/*
 * Draws its image clipped to a circle. OnDraw renders the current drawable into an offscreen
 * bitmap the size of the view and passes it to getCroppedBitmap with the view's width as the
 * diameter. It then paints the result at the top-left corner in place of the normal image drawing.
 */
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

        protected override void OnDraw(Canvas canvas) 
        {

            Drawable drawable = this.Drawable;

            if (drawable == null) 
                return;

            // A zero dimension would make Bitmap.CreateBitmap throw, so drawing is skipped until
            // the view has been laid out.
            if (Width == 0 || Height == 0) 
                return; 

            Bitmap bitmap = Bitmap.CreateBitmap(Width, Height, Bitmap.Config.Argb8888);
            Canvas bitmapCanvas = new Canvas(bitmap);
            drawable.SetBounds(0, 0, bitmapCanvas.Width, bitmapCanvas.Height);
            drawable.Draw(bitmapCanvas);

            // The diameter is Width, so a 200×300 view renders 200×200: the full rendering is
            // squeezed into a square at the top.
            Bitmap roundBitmap =  getCroppedBitmap(bitmap, Width);
            canvas.DrawBitmap(roundBitmap, 0, 0, null);
        }

        /// <summary>
        /// Scales bmp to diameter by diameter, then keeps only the pixels inside a circle.
        /// </summary>
        public static Bitmap getCroppedBitmap(Bitmap bmp, int diameter) {
            Bitmap scaledBitmap;

            if (bmp.Width != diameter || bmp.Height != diameter) 
                scaledBitmap = Bitmap.CreateScaledBitmap(bmp, diameter, diameter, false);
            else 
                scaledBitmap = bmp;

            Bitmap output = Bitmap.CreateBitmap(scaledBitmap.Width , scaledBitmap.Height , Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(output);

            Paint paint = new Paint();
            Rect rect = new Rect(0, 0, scaledBitmap.Width , scaledBitmap.Height );

            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            paint.Dither = true;
            canvas.DrawARGB(0, 0, 0, 0);

            paint.Color = Color.ParseColor("#BAB399");
            // The centre uses integer halves plus small offsets: for diameter 101 the centre is
            // 50.7 and the radius 50.1. Only the circle's coverage matters here; its colour never
            // shows.
            canvas.DrawCircle(scaledBitmap.Width / 2 + 0.7f, scaledBitmap.Height / 2 + 0.7f, scaledBitmap.Width / 2 + 0.1f , paint);
            // SrcIn keeps the bitmap's pixels only where the circle was drawn, leaving the corners
            // transparent from the earlier clear.
            paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
            canvas.DrawBitmap(scaledBitmap, rect, rect, paint);

            return output;
        }
    }
}
