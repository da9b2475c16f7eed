// Stand-in for OpenTK's OpenTK.Graphics.ES11 (GL ES 1.1): draws nothing, hands out fresh object ids.
using System;
using System.Threading;

namespace OpenTK.Graphics.ES11
{
	public enum All
	{
		True = 1,
		Triangles = 0x0004,
		TriangleStrip = 0x0005,
		SrcAlpha = 0x0302,
		OneMinusSrcAlpha = 0x0303,
		Cw = 0x0900,
		LineSmooth = 0x0B20,
		CullFace = 0x0B44,
		Lighting = 0x0B50,
		Fog = 0x0B60,
		DepthTest = 0x0B71,
		StencilTest = 0x0B90,
		AlphaTest = 0x0BC0,
		Dither = 0x0BD0,
		Blend = 0x0BE2,
		LineSmoothHint = 0x0C52,
		Texture2D = 0x0DE1,
		Nicest = 0x1102,
		UnsignedByte = 0x1401,
		UnsignedShort = 0x1403,
		Float = 0x1406,
		Modelview = 0x1700,
		Projection = 0x1701,
		Rgba = 0x1908,
		Smooth = 0x1D01,
		Extensions = 0x1F03,
		Linear = 0x2601,
		TextureMagFilter = 0x2800,
		TextureMinFilter = 0x2801,
		TextureWrapS = 0x2802,
		TextureWrapT = 0x2803,
		Repeat = 0x2901,
		VertexArray = 0x8074,
		ColorArray = 0x8076,
		TextureCoordArray = 0x8078,
		GenerateMipmap = 0x8191,
		ArrayBuffer = 0x8892,
		DynamicDraw = 0x88E8,
		CompressedRgbaPvrtc4Bppv1Img = 0x8C02,
		FramebufferCompleteOes = 0x8CD5,
		ColorAttachment0Oes = 0x8CE0,
		FramebufferOes = 0x8D40,
	}

	[Flags]
	public enum ClearBufferMask
	{
		ColorBufferBit = 0x4000,
	}

	// Every drawing call is accepted and draws nothing; only the answers the game reads are given.
	public static class GL
	{
		/// <summary>
		/// One counter serves textures, buffers and framebuffers alike, so their ids never
		/// coincide; GL numbers each kind apart.
		/// </summary>
		static int last_id;

		static int NextId()
		{
			return Interlocked.Increment(ref last_id);
		}

		/// <summary>
		/// This answers the same extension string for any name, unlike GL, which answers per name.
		/// </summary>
		public static string GetString(All name)
		{
			return "GL_OES_framebuffer_object";
		}

		/// <summary>
		/// The count n is ignored here; one fresh id is given each call.
		/// </summary>
		public static void GenTextures(int n, out int textures) { textures = NextId(); }
		public static void GenBuffers(int n, out uint buffers) { buffers = (uint)NextId(); }
		/// <summary>
		/// Nothing is freed, and ids are never reused.
		/// </summary>
		public static void DeleteTextures(int n, ref int textures) { }

		public static void BindBuffer(All target, uint buffer) { }
		public static void BindTexture(All target, int texture) { }
		public static void BlendFunc(All sfactor, All dfactor) { }
		public static void BufferData<T>(All target, IntPtr size, T[] data, All usage) where T : struct { }
		public static void Clear(ClearBufferMask mask) { }
		public static void ClearColor(float red, float green, float blue, float alpha) { }
		public static void ColorPointer(int size, All type, int stride, IntPtr pointer) { }
		public static void CompressedTexImage2D(All target, int level, All internalformat, int width, int height, int border, int imageSize, IntPtr data) { }
		public static void DepthMask(bool flag) { }
		public static void Disable(All cap) { }
		public static void DrawArrays(All mode, int first, int count) { }
		public static void DrawElements<T>(All mode, int count, All type, T[] indices) where T : struct { }
		public static void Enable(All cap) { }
		public static void EnableClientState(All array) { }
		public static void FrontFace(All mode) { }
		public static void Hint(All target, All mode) { }
		public static void LoadIdentity() { }
		public static void MatrixMode(All mode) { }
		public static void Ortho(float left, float right, float bottom, float top, float zNear, float zFar) { }
		public static void ShadeModel(All mode) { }
		public static void TexCoordPointer(int size, All type, int stride, IntPtr pointer) { }
		public static void TexImage2D(All target, int level, int internalformat, int width, int height, int border, All format, All type, IntPtr pixels) { }
		public static void TexImage2D<T>(All target, int level, int internalformat, int width, int height, int border, All format, All type, T[] pixels) where T : struct { }
		public static void TexParameterx(All target, All pname, int param) { }
		public static void VertexPointer(int size, All type, int stride, IntPtr pointer) { }
		public static void Viewport(int x, int y, int width, int height) { }

		public static class Oes
		{
			public static void GenFramebuffers(int n, out uint framebuffers) { framebuffers = (uint)NextId(); }
			public static void BindFramebuffer(All target, uint framebuffer) { }
			public static void FramebufferTexture2D(All target, All attachment, All textarget, int texture, int level) { }

			/// <summary>
			/// This is always complete here, whatever is attached; GL reports missing or mismatched
			/// attachments.
			/// </summary>
			public static All CheckFramebufferStatus(All target)
			{
				return All.FramebufferCompleteOes;
			}
		}
	}
}
