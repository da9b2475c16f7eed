/*
 * One packed 20-byte vertex: float position, four colour bytes and float texture coordinates.
 * ObjectStride spans a sprite's four vertices.
 */
using System.Runtime.InteropServices;

namespace Core.Classes.Render
{
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	public struct PointStruct
	{
		public float positionX;
		public float positionY;
		public byte colorR;
		public byte colorG;
		public byte colorB;
		public byte colorA;
		public float u;
		public float v;

		public static int Stride { get { return Marshal.SizeOf(typeof(PointStruct)); } }

		public static int ObjectStride { get { return Stride * 4; } }
	}
}
