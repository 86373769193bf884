// Stand-in for the Android platform: Android.Graphics (colors; bitmaps as sized byte holders, nothing is drawn).
using System.Linq;
using System.IO;

namespace Android.Graphics
{
	/// <summary>
	/// Bitmaps hold the undecoded file bytes with the size read from a PNG or JPEG header, so
	/// scaling, drawing onto a Canvas and Compress pass those bytes on unchanged whatever the size,
	/// matrix, format or quality, where Android resamples and re-encodes pixels.
	/// </summary>
	public struct Color
	{
		readonly int argb;
		public Color(int argb) { this.argb = argb; }
		public int ToArgb() { return argb; }

		public static Color Black { get { return new Color(unchecked((int)0xFF000000)); } }
	}

	public class Bitmap : Java.Lang.Object
	{
		internal byte[] Data;

		internal Bitmap(int width, int height, byte[] data) { Width = width; Height = height; Data = data; }

		public int Width { get; private set; }
		public int Height { get; private set; }

		public static Bitmap CreateBitmap(int width, int height, Config config) { return new Bitmap(width, height, null); }
		public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) { return new Bitmap(dstWidth, dstHeight, src.Data); }

		public enum CompressFormat
		{
			Jpeg = 0,
			Png = 1,
		}

		// The image bytes are written as they were read (nothing is re-encoded).
		public bool Compress(CompressFormat format, int quality, Stream stream)
		{
			if (Data != null) stream.Write(Data, 0, Data.Length);
			return Data != null;
		}

		public sealed class Config : Java.Lang.Object
		{
			public static readonly Config Argb8888 = new Config();
		}
	}

	public static class BitmapFactory
	{
		public static Bitmap DecodeFile(string pathName)
		{
			return File.Exists(pathName) ? Decode(File.ReadAllBytes(pathName)) : null;
		}

		public static Bitmap DecodeByteArray(byte[] data, int offset, int length)
		{
			return Decode(data.Skip(offset).Take(length).ToArray());
		}

		public static Bitmap DecodeStream(Stream stream)
		{
			var ms = new MemoryStream();
			stream.CopyTo(ms);
			return Decode(ms.ToArray());
		}

		// Reads the size from a PNG or JPEG header; anything else is no image (null).
		static Bitmap Decode(byte[] d)
		{
			if (d.Length > 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
				return new Bitmap(Be(d, 16, 4), Be(d, 20, 4), d);
			if (d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length && d[i] == 0xFF)
				{
					int marker = d[i + 1];
					if (marker >= 0xC0 && marker <= 0xC3)
						return new Bitmap(Be(d, i + 7, 2), Be(d, i + 5, 2), d);
					i += 2 + Be(d, i + 2, 2);
				}
			}
			return null;
		}

		static int Be(byte[] d, int at, int n)
		{
			int v = 0;
			for (int k = 0; k < n; k++) v = (v << 8) | d[at + k];
			return v;
		}
	}

	public class Canvas : Java.Lang.Object
	{
		readonly Bitmap target;
		public Canvas(Bitmap bitmap) { target = bitmap; }
		public void DrawBitmap(Bitmap bitmap, Matrix matrix, Paint paint) { target.Data = bitmap.Data; }
	}

	public class Matrix : Java.Lang.Object
	{
		public void SetScale(float sx, float sy) { }
	}

	public class Paint : Java.Lang.Object
	{
	}
}
