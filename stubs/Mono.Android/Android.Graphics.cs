// Stand-in for Mono.Android's Android.Graphics: decodes nothing real, a blank bitmap of the PNG's size.
using System.IO;

namespace Android.Graphics
{
	public class Bitmap : Java.Lang.Object
	{
		readonly int width, height;

		internal Bitmap(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public int Width
		{
			get { return width; }
		}

		public int Height
		{
			get { return height; }
		}

		// Blank bitmap: every pixel is transparent black.
		public void GetPixels(int[] pixels, int offset, int stride, int x, int y, int width, int height)
		{
			for (int row = 0; row < height; row++)
				for (int col = 0; col < width; col++)
					pixels[offset + row * stride + col] = 0;
		}
	}

	public class BitmapFactory : Java.Lang.Object
	{
		public class Options : Java.Lang.Object
		{
		}

		// Reads the size from the PNG header (IHDR); answers null, as Android does, for data that is not a PNG.
		public static Bitmap DecodeStream(Stream stream, Rect outPadding, Options opts)
		{
			byte[] header = new byte[24];
			int read = 0, n;
			while (read < header.Length && (n = stream.Read(header, read, header.Length - read)) > 0)
				read += n;
			if (read < header.Length || header[0] != 0x89 || header[1] != 'P' || header[2] != 'N' || header[3] != 'G')
				return null;
			return new Bitmap(BigEndian(header, 16), BigEndian(header, 20));
		}

		static int BigEndian(byte[] b, int i)
		{
			return b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3];
		}
	}

	public class Rect : Java.Lang.Object
	{
	}
}
