using System;
using System.Runtime.InteropServices;

namespace Core.Classes.Media {
	// Texture data ready for GL: the pixels of a decoded image, or (compressed) a pinned block of data behind pointer.
	public class BitmapData
	{
		public int width;
		public int height;
		public int size;
		public int[] pixels;
		public IntPtr pointer;
		/// <summary>
		/// Keeps the array behind pointer pinned. pointer is valid only until handle is freed.
		/// </summary>
		public GCHandle handle;
	}
}
