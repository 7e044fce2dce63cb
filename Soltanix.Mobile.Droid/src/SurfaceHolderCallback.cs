using System;
using Android.Graphics;
using Android.Hardware;
using Android.Views;
using Java.Lang;

namespace Soltanix.Mobile.Droid
{
	/// <summary>
	/// Starts the camera preview once the surface exists; earlier, the camera has nowhere to draw.
	/// </summary>
	class SurfaceHolderCallback: Java.Lang.Object, ISurfaceHolderCallback
	{
		private Android.Hardware.Camera _camera;

		public SurfaceHolderCallback(Android.Hardware.Camera camera)
		{
			_camera = camera;
		}

		public void SurfaceChanged(ISurfaceHolder holder, Format format, int width, int height)
		{
		}
		

		public void SurfaceCreated(ISurfaceHolder holder)
		{
			// The Surface has been created, now tell the camera where to draw the preview.
			_camera.SetPreviewDisplay(holder);
			_camera.StartPreview();
		}

		public void SurfaceDestroyed(ISurfaceHolder holder)
		{
		}
	}
}
