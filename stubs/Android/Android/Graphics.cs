// Stands in for the Android SDK's Android.Graphics and Android.Text types (bitmaps as sizes, colours, spans).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;
using Android.Content.Res;

namespace Android.Graphics
{
	public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }
	public enum Format { Unknown = 0, Rgba8888 = 1, Rgb565 = 4, Opaque = -1, Translucent = -3 }

	public class Typeface : Java.Lang.Object
	{
		public TypefaceStyle Style { get; private set; }
		/// <summary>Needs the font file in the app's Assets folder.</summary>
		public static Typeface CreateFromAsset(AssetManager mgr, string path)
		{
			var file = mgr.PathOf(path);
			if (file == null || !File.Exists(file)) throw new Java.Lang.RuntimeException("native typeface cannot be made");
			return new Typeface();
		}
	}

	public struct Color
	{
		/// <summary>Checks the colour string; the colour itself is not kept, as nothing is drawn.</summary>
		public static Color ParseColor(string colorString)
		{
			var s = (colorString ?? "").Trim().TrimStart('#');
			// A missing '#' and short #rgb or #argb forms are accepted here, and colour names are
			// rejected; Android's Color.ParseColor takes #RRGGBB, #AARRGGBB or a colour name.
			if (s.Length == 3 || s.Length == 4) s = string.Concat(Array.ConvertAll(s.ToCharArray(), c => new string(c, 2)));
			if (s.Length == 6) s = "ff" + s;
			uint v;
			if (s.Length != 8 || !uint.TryParse(s, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) throw new ArgumentException("Unknown color: " + colorString);
			return new Color();
		}
	}

	/// <summary>A bitmap keeps its size only; Compress writes a blank PNG of that size.</summary>
	public class Bitmap : Java.Lang.Object
	{
		public int Width { get; private set; }
		public int Height { get; private set; }
		public int ByteCount { get { return Width * Height * 4; } }

		public static Bitmap CreateBitmap(int width, int height, Config config)
		{
			if (width <= 0 || height <= 0) throw new ArgumentException("width and height must be > 0");
			return new Bitmap { Width = width, Height = height };
		}
		public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height)
		{
			if (x < 0 || y < 0 || x + width > source.Width || y + height > source.Height) throw new ArgumentException("x + width must be <= bitmap.width()");
			return CreateBitmap(width, height, Config.Argb8888);
		}
		/// <summary>
		/// The source bitmap and filter are ignored; only the new size is kept.
		/// </summary>
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) { return CreateBitmap(dstWidth, dstHeight, Config.Argb8888); }

		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			var raw = new MemoryStream();
			var row = new byte[1 + Width * 4];
			using (var z = new ZLibStream(raw, CompressionLevel.Fastest, true))
				for (int y = 0; y < Height; y++) z.Write(row, 0, row.Length);
			var ihdr = new byte[13];
			Put(ihdr, 0, Width); Put(ihdr, 4, Height);
			ihdr[8] = 8; ihdr[9] = 6;
			stream.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(stream, "IHDR", ihdr);
			Chunk(stream, "IDAT", raw.ToArray());
			Chunk(stream, "IEND", new byte[0]);
			return true;
		}

		static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			var buf = new byte[12 + data.Length];
			Put(buf, 0, data.Length);
			for (int i = 0; i < 4; i++) buf[4 + i] = (byte)type[i];
			Array.Copy(data, 0, buf, 8, data.Length);
			uint crc = 0xffffffff;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= buf[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xedb88320 : crc >> 1;
			}
			Put(buf, 8 + data.Length, (int)~crc);
			s.Write(buf, 0, buf.Length);
		}

		public class Config : Java.Lang.Object { public static readonly Config Argb8888 = new Config(); }
		public class CompressFormat : Java.Lang.Object { public static readonly CompressFormat Png = new CompressFormat(); }
	}

	/// <summary>Reads the size of a PNG or JPEG file.</summary>
	public static class BitmapFactory
	{
		public class Options : Java.Lang.Object
		{
			public bool InJustDecodeBounds { get; set; }
			public int InSampleSize { get; set; }
			public int OutWidth { get; set; }
			public int OutHeight { get; set; }
		}

		public static Bitmap DecodeFileDescriptor(Java.IO.FileDescriptor fd, Rect outPadding, Options opts) { return Decode(fd.FilePath, opts); }
		public static Task<Bitmap> DecodeFileDescriptorAsync(Java.IO.FileDescriptor fd, Rect outPadding, Options opts) { return Task.Run(() => Decode(fd.FilePath, opts)); }

		static Bitmap Decode(string path, Options opts)
		{
			int w, h;
			if (!Size(path, out w, out h)) { if (opts != null) opts.OutWidth = opts.OutHeight = -1; return null; }
			if (opts != null) { opts.OutWidth = w; opts.OutHeight = h; if (opts.InJustDecodeBounds) return null; }
			// Any sample size divides the size here, so 3 turns 300 into 100; Android rounds the
			// sample size down to a power of two.
			int n = opts != null && opts.InSampleSize > 1 ? opts.InSampleSize : 1;
			return Bitmap.CreateBitmap(Math.Max(1, w / n), Math.Max(1, h / n), Bitmap.Config.Argb8888);
		}

		static bool Size(string path, out int w, out int h)
		{
			w = h = 0;
			if (!File.Exists(path)) return false;
			var b = File.ReadAllBytes(path);
			if (b.Length > 24 && b[0] == 137 && b[1] == 'P')
			{
				w = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
				h = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
				return w > 0 && h > 0;
			}
			for (int i = 2; b.Length > 1 && b[0] == 0xff && b[1] == 0xd8 && i + 9 < b.Length;)
			{
				if (b[i] != 0xff) return false;
				int marker = b[i + 1], len = (b[i + 2] << 8) | b[i + 3];
				if (marker >= 0xc0 && marker <= 0xc3) { h = (b[i + 5] << 8) | b[i + 6]; w = (b[i + 7] << 8) | b[i + 8]; return true; }
				i += 2 + len;
			}
			return false;
		}
	}

	public class Rect : Java.Lang.Object
	{
		/// <summary>
		/// The coordinates are dropped in this stub; Android's Rect keeps them.
		/// </summary>
		public Rect(int left, int top, int right, int bottom) { }
	}

	public class Matrix : Java.Lang.Object
	{
		public void SetScale(float sx, float sy) { }
	}

	public class Xfermode : Java.Lang.Object { }
	public class PorterDuff : Java.Lang.Object { public enum Mode { Clear, Src, Dst, SrcOver, DstOver, SrcIn, DstIn } }
	public class PorterDuffXfermode : Xfermode { public PorterDuffXfermode(PorterDuff.Mode mode) { } }

	public class Paint : Java.Lang.Object
	{
		public bool AntiAlias { get; set; }
		public bool FilterBitmap { get; set; }
		public bool Dither { get; set; }
		public Color Color { get; set; }
		public Xfermode SetXfermode(Xfermode xfermode) { return xfermode; }
	}

	/// <summary>Draws nothing.</summary>
	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap _bitmap;
		public Canvas(Bitmap bitmap) { _bitmap = bitmap; }
		public int Width { get { return _bitmap.Width; } }
		public int Height { get { return _bitmap.Height; } }
		public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Rect src, Rect dst, Paint paint) { }
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { }
		public void DrawARGB(int a, int r, int g, int b) { }
		public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
	}
}

namespace Android.Graphics.Drawables
{
	public class Drawable : Java.Lang.Object
	{
		public void SetBounds(int left, int top, int right, int bottom) { }
		public virtual void Draw(Canvas canvas) { }
	}
}

namespace Android.Text
{
	public enum SpanTypes { ExclusiveExclusive = 33, InclusiveExclusive = 17, InclusiveInclusive = 18 }

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(string text) { Text = text; }
		public string Text { get; }
	}

	public class TextPaint : Android.Graphics.Paint
	{
		public bool UnderlineText { get; set; }
	}

	public static class TextUtils { }

	public class SpannableString : Java.Lang.Object, Java.Lang.ICharSequence
	{
		readonly string _text;
		public SpannableString(string text) { _text = text ?? ""; }
		public List<Tuple<Java.Lang.Object, int, int>> Spans { get; } = new List<Tuple<Java.Lang.Object, int, int>>();
		public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
		{
			if (start < 0 || end > _text.Length || start > end) throw new IndexOutOfRangeException("setSpan (" + start + " ... " + end + ") ends beyond length " + _text.Length);
			// Android throws IndexOutOfBoundsException here, not IndexOutOfRangeException.
			Spans.Add(Tuple.Create(what, start, end));
		}
		public override string ToString() { return _text; }
	}
}

namespace Android.Text.Style
{
	public abstract class CharacterStyle : Java.Lang.Object { }

	public abstract class ClickableSpan : CharacterStyle
	{
		protected ClickableSpan() { }
		public abstract void OnClick(Android.Views.View widget);
		/// <summary>
		/// Android's ClickableSpan also sets the paint to the link colour; this stub only
		/// underlines.
		/// </summary>
		public virtual void UpdateDrawState(TextPaint ds) { ds.UnderlineText = true; }
	}

	public class ForegroundColorSpan : CharacterStyle
	{
		public ForegroundColorSpan(Android.Graphics.Color color) { }
	}
}

namespace Android.Text.Method
{
	public interface IMovementMethod { }
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod { }
}
