using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Core.Classes.Media {
	public static class ContentLoaders
	{
		// Reads a PVRTC texture (PVR v2 file: a 52-byte header of uints, then the data) into a BitmapData whose pointer is a
		// pinned copy of the compressed data; size is that of the first mipmap level. The caller frees handle.
		public static BitmapData ConvertPVRTCStream (Stream stream) {
			BinaryReader reader = new BinaryReader (stream);
			int header_length = reader.ReadInt32 ();
			BitmapData data = new BitmapData ();
			data.height = reader.ReadInt32 ();
			data.width = reader.ReadInt32 ();
			reader.ReadInt32 (); // mipmaps
			reader.ReadInt32 (); // flags
			int data_length = reader.ReadInt32 ();
			int bpp = reader.ReadInt32 ();
			// Seven Int32 values, 28 bytes, are read so far. The rest of the header is skipped,
			// e.g. 24 bytes when header_length is 52.
			reader.ReadBytes (header_length - 28);
			byte[] bytes = reader.ReadBytes (data_length);
			// Minimum block: 8x8 at 4 bpp and 16x8 at 2 bpp. For example, 64x64 at 4 bpp gives
			// 2048 bytes, and 8x8 at 2 bpp gives 16*8*2/8 = 32. A bpp of 0 divides by zero.
			data.size = Math.Max (data.width, 32 / bpp) * Math.Max (data.height, 8) * bpp / 8;
			data.handle = GCHandle.Alloc (bytes, GCHandleType.Pinned);
			data.pointer = data.handle.AddrOfPinnedObject ();
			return data;
		}
	}
}
