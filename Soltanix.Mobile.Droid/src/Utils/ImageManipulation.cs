using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using Android.Graphics;
using Android.Provider;



namespace Soltanix.Mobile.Droid.Utils
{
    /// <summary>
    /// Helpers that turn a picked photo into a fixed 360 by 360 square bitmap.
    /// </summary>
    public static class ImageManipulation
    {
        public static async Task<Bitmap> CropToCenter(global::Android.Net.Uri uri, int orgImageWidth, int orgImageHeight, ContentResolver contentResolver)
        {


			BitmapFactory.Options boundsOptions = new BitmapFactory.Options()
			{
				InJustDecodeBounds = true
			};

			global::Android.Content.Res.AssetFileDescriptor fileDescriptor = contentResolver.OpenAssetFileDescriptor(uri, "r");

			BitmapFactory.Options sampledOptions = new BitmapFactory.Options()
			{
				InSampleSize = 8
			};

			// Decodes at one eighth of the width and height, so a 4000 by 3000 photo is held as
			// about 500 by 375 pixels.
			Bitmap scaled = await BitmapFactory.DecodeFileDescriptorAsync(fileDescriptor.FileDescriptor, null, sampledOptions);

			// we start by calculating the sample size to be able
			// to load a big bitmap most efficient 
			boundsOptions.InSampleSize = calculateSampleSize(orgImageWidth, orgImageHeight, 150, 150);


			// With InJustDecodeBounds set, this only fills OutWidth and OutHeight; no pixel memory
			// is allocated.
			BitmapFactory.DecodeFileDescriptor(fileDescriptor.FileDescriptor, null, boundsOptions);
			int imageHeight = boundsOptions.OutHeight;
            int imageWidth = boundsOptions.OutWidth;
            // based on the ratio between cells and images we can 
            // define if it is necessary to scale the image up or down
			float imgRatio = (float)imageWidth / (float)imageHeight;
			// The target cell is square, so this ratio is always 1.
			float cellRatio = (float)360 / (float)360;



			// If the image is to small still, just let it be
			if (imageWidth >= 360 && imageHeight >= 360)
			{
				
				// The crop is made in the decoded (sampled) bitmap's own pixels.
				if (imgRatio > cellRatio)
				{

					int newWidth = (int)(scaled.Height * cellRatio);
					int cropWidth = scaled.Width - newWidth;
					scaled = Bitmap.CreateBitmap(scaled,
					                             cropWidth / 2, 0,
					                             newWidth, scaled.Height);
				}
				else
				{

					int newHeight = (int)(scaled.Width / cellRatio);
					int cropHeight = scaled.Height - newHeight;
					scaled = Bitmap.CreateBitmap(scaled,
					                             0, cropHeight / 2,
					                             scaled.Width, newHeight);
				}
			}

            // Rescale so that right downscale is right performed
            scaled = ScaleBitmap(scaled, 360, 360);

            return scaled;
        }

        /// <summary>
        /// Stretches the bitmap to exactly the wanted size without keeping its aspect ratio, so a
        /// non-square source comes out distorted.
        /// </summary>
        static Bitmap ScaleBitmap(Bitmap bitmap, int wantedWidth, int wantedHeight)
        {
            Bitmap output = Bitmap.CreateBitmap(wantedWidth, wantedHeight, Bitmap.Config.Argb8888);
            Canvas canvas = new Canvas(output);
            Matrix matrix = new Matrix();
            matrix.SetScale((float)wantedWidth / bitmap.Width, (float)wantedHeight / bitmap.Height);
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            paint.Dither = true;
            canvas.DrawBitmap(bitmap, matrix, paint);

            return output;
        }

        /// <summary>
        /// Divides along the dimension that limits the fit, using integer division: 1000 by 600
        /// into 150 by 150 gives 1000 / 150 = 6. The result is 0 when the source is smaller than
        /// the target.
        /// </summary>
        public static int calculateSampleSize(int srcWidth, int srcHeight, int dstWidth, int dstHeight)
        {
            float srcAspect = (float)srcWidth / (float)srcHeight;
            float dstAspect = (float)dstWidth / (float)dstHeight;

            if (srcAspect > dstAspect)
                return srcWidth / dstWidth;
            else
                return srcHeight / dstHeight;
        }

        /// <summary>
        /// Doubles the sample size until the reduced pixel count fits. For example, 4000 by 3000
        /// with maxPixels 1,000,000 goes to 2000 by 1500 and then 1000 by 750, returning 4.
        /// </summary>
        public static int calculateInSampleSize(BitmapFactory.Options options, int maxPixels)
        {
            // Raw height and width of image
            int height = options.OutHeight;
            int width = options.OutWidth;
            int inSampleSize = 1;

            while ((width * height) > maxPixels)
            {
                inSampleSize *= 2;
                width /= 2;
                height /= 2;
            }

            return inSampleSize;

        }
    }
}
