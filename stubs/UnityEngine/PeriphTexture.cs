// Stand-in for Unity's textures, sprites and Graphics.Blit: pixels in System.Drawing bitmaps (engine not available here)
using System.Drawing.Imaging;
using System.IO;
using SD = System.Drawing;

namespace UnityEngine
{
	public enum TextureFormat { RGBA32 = 4 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum SpriteMeshType { FullRect, Tight }

	public class Texture : Object
	{
		internal SD.Bitmap bmp;
		public FilterMode filterMode;
		public int width { get { return bmp.Width; } }
		public int height { get { return bmp.Height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { bmp = new SD.Bitmap(width, height); }
		/// <summary>
		/// The format and mipmap arguments are ignored, so the bitmap always has System.Drawing's
		/// default 32-bit ARGB layout.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public bool LoadImage(byte[] data)
		{
			try
			{
				using (var ms = new MemoryStream(data))
				using (var img = SD.Image.FromStream(ms))
					bmp = new SD.Bitmap(img);
				return true;
			}
			catch (System.Exception) { return false; }
		}

		public byte[] EncodeToPNG()
		{
			using (var ms = new MemoryStream())
			{
				bmp.Save(ms, ImageFormat.Png);
				return ms.ToArray();
			}
		}

		// reads the active RenderTexture; a screen read (none active) leaves the pixels blank
		public void ReadPixels(Rect source, int destX, int destY)
		{
			if (RenderTexture.active == null) return;
			using (var g = SD.Graphics.FromImage(bmp))
			{
				g.CompositingMode = SD.Drawing2D.CompositingMode.SourceCopy;
				g.DrawImage(RenderTexture.active.bmp, new SD.Rectangle(destX, destY, (int)source.width, (int)source.height),
					new SD.Rectangle((int)source.x, (int)source.y, (int)source.width, (int)source.height), SD.GraphicsUnit.Pixel);
			}
		}

		/// <summary>
		/// Apply does nothing because the bitmap itself holds the pixels, while Unity's uploads
		/// changed pixels to the GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		public RenderTexture(int width, int height, int depth) { bmp = new SD.Bitmap(width, height); }
		public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height, 0); }
		public static void ReleaseTemporary(RenderTexture temp) { temp.Release(); }
		/// <summary>
		/// Release frees nothing here, unlike Unity, which frees the texture's GPU memory.
		/// </summary>
		public void Release() { }
	}

	public static class Graphics
	{
		// copies the texture into dest (scaled) and makes dest the active render target, as Unity does
		public static void Blit(Texture source, RenderTexture dest)
		{
			using (var g = SD.Graphics.FromImage(dest.bmp))
			{
				g.CompositingMode = SD.Drawing2D.CompositingMode.SourceCopy;
				g.DrawImage(source.bmp, 0, 0, dest.width, dest.height);
			}
			RenderTexture.active = dest;
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
		{
			return new Sprite { texture = texture, rect = rect };
		}
	}
}
