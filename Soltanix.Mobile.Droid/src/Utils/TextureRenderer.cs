// Plain stand-in for the effects view's GL renderer: it keeps the sizes and the last texture drawn; nothing is rendered here.
namespace Soltanix.Mobile.Droid
{
	public class TextureRenderer
	{
		public int TextureWidth { get; private set; }
		public int TextureHeight { get; private set; }
		public int ViewWidth { get; private set; }
		public int ViewHeight { get; private set; }
		public int RenderedTextureId { get; private set; }

		public void Init()
		{
		}

		public void UpdateTextureSize(int width, int height)
		{
			TextureWidth = width;
			TextureHeight = height;
		}

		public void UpdateViewSize(int width, int height)
		{
			ViewWidth = width;
			ViewHeight = height;
		}

		public void RenderTexture(int textureId)
		{
			RenderedTextureId = textureId;
		}
	}

	public static class GLToolbox
	{
		public static void InitTexParams()
		{
		}
	}
}
