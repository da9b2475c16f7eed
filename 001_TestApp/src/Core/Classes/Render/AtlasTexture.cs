using Microsoft.Xna.Framework;
using Core;

namespace Core.Classes.Render
{
	/// <summary>
	/// an atlas rectangle in one page, together with its texture coordinates
	/// </summary>
	public class AtlasTexture
	{
		//atlas pages and render targets are all 1024x1024
		internal const int PageSize = 1024;

		public string name;
		public bool dynamic;
		public bool blending = true;
		public TextureInstance TextureInstance { get; set; }
		public Rectangle Rectangle { get; private set; }

		//texture coordinates of the rectangle in its page; rows are stored bottom-up (bitmaps are flipped on upload, render targets draw y-down)
		internal float u0, v0, u1, v1;

		public AtlasTexture()
		{
		}

		public AtlasTexture(Rectangle rectangle, TextureInstance instance)
		{
			Update(rectangle, instance);
		}

		public int Width { get { return Rectangle.Width; } }

		public int Height { get { return Rectangle.Height; } }

		public void Update(Rectangle rectangle, TextureInstance instance)
		{
			// Rectangle has a private setter, so u0..v1 only change through Update and stay in
			// step with it
			Rectangle = rectangle;
			TextureInstance = instance;
			Update();
		}

		public void Update()
		{
			// e.g. X=256, Width=128 gives u0=0.25, u1=0.375; Y=0, Height=512 gives v0=1, v1=0.5
			u0 = Rectangle.X / (float)PageSize;
			u1 = (Rectangle.X + Rectangle.Width) / (float)PageSize;
			v0 = 1f - Rectangle.Y / (float)PageSize;
			v1 = 1f - (Rectangle.Y + Rectangle.Height) / (float)PageSize;
		}
	}
}
