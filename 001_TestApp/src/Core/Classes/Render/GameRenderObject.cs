using System;
using Microsoft.Xna.Framework;
using Core.Classes.Platform;
using Core.Classes.Render.Assets;

namespace Core.Classes.Render
{
	//a sprite: the atlas rectangle drawn at Position (the point the origin sits on; Align moves it horizontally), scaled, rotated about it and tinted
	public class GameRenderObject
	{
		public AtlasTexture texture;
		public Vector2 Position;
		public Vector2 Scale = Vector2.One;
		public Vector2 origin;
		public float rotation;
		public Color Color = Color.White;
		public Asset.RenderAlign Align;
		public Rectangle ClipRect;
		//false: positions are pixels of the target (render to texture, loading bar), true: game units scaled to the screen
		public bool scalable = true;
		//true: texture coordinates stay half a texel inside the rectangle, so a scaled sprite does not bleed its atlas neighbours
		public bool fit_texture;

		private PointStruct[] points = new PointStruct[4];

		/// <summary>
		/// in screen pixels when scalable, unlike Rectangle and TopLeft, which stay in game units
		/// </summary>
		public float Width { get { return texture.Width * Scale.X * (scalable ? GameRoot.scale : 1f); } }

		public float Height { get { return texture.Height * Scale.Y * (scalable ? GameRoot.scale : 1f); } }

		//top-left corner in game units, before rotation
		private Vector2 TopLeft
		{
			get
			{
				float width = texture.Width * Scale.X;
				// Align offsets by the scaled texture width, independent of rotation
				float align = Align == Asset.RenderAlign.Center ? width / 2 : (Align == Asset.RenderAlign.Right ? width : 0);
				return new Vector2(Position.X - align - origin.X * Scale.X, Position.Y - origin.Y * Scale.Y);
			}
		}

		public Rectangle Rectangle
		{
			get
			{
				Vector2 top_left = TopLeft;
				return new Rectangle((int)top_left.X, (int)top_left.Y, (int)(texture.Width * Scale.X), (int)(texture.Height * Scale.Y));
			}
		}

		//the part of the sprite left by ClipRect, as fractions (left, top, right, bottom) of its size; null when nothing is left
		private Vector4? Visible()
		{
			// an empty ClipRect means no clipping; ClipRect is in the same game units as TopLeft
			if (ClipRect == Rectangle.Empty)
				return new Vector4(0, 0, 1, 1);
			Vector2 top_left = TopLeft;
			float width = texture.Width * Scale.X;
			float height = texture.Height * Scale.Y;
			float left = Math.Max(top_left.X, ClipRect.Left), right = Math.Min(top_left.X + width, ClipRect.Right);
			float top = Math.Max(top_left.Y, ClipRect.Top), bottom = Math.Min(top_left.Y + height, ClipRect.Bottom);
			if (right <= left || bottom <= top)
				return null;
			// e.g. a sprite spanning x 0..100 clipped at Left 25 gives a left fraction of 0.25
			return new Vector4((left - top_left.X) / width, (top - top_left.Y) / height, (right - top_left.X) / width, (bottom - top_left.Y) / height);
		}

		public Rectangle TextureSourceRect
		{
			get
			{
				Vector4? visible = Visible();
				if (visible == null)
					return Rectangle.Empty;
				Rectangle rect = texture.Rectangle;
				int left = rect.X + (int)(visible.Value.X * rect.Width), top = rect.Y + (int)(visible.Value.Y * rect.Height);
				// left and top round down, right and bottom round up, so partly visible texels
				// stay in the source
				return new Rectangle(left, top, rect.X + (int)Math.Ceiling(visible.Value.Z * rect.Width) - left, rect.Y + (int)Math.Ceiling(visible.Value.W * rect.Height) - top);
			}
		}

		//the 4 vertices in triangle strip order top-left, top-right, bottom-left, bottom-right (clockwise on screen)
		public PointStruct[] render_struct
		{
			get
			{
				// when fully clipped, every vertex gets fraction 0 and the quad collapses to one
				// point
				Vector4 visible = Visible() ?? Vector4.Zero;
				Vector2 size = new Vector2(texture.Width * Scale.X, texture.Height * Scale.Y);
				// the rotation pivot is Position shifted by Align; clipping is applied before
				// rotation, in the sprite's own frame
				Vector2 pivot = TopLeft + origin * Scale;
				float inset = fit_texture ? 0.5f / AtlasTexture.PageSize : 0f;
				// v0 is the top edge and the larger value, so the inset is subtracted from it
				float u0 = texture.u0 + inset, u1 = texture.u1 - inset, v0 = texture.v0 - inset, v1 = texture.v1 + inset;
				float cos = (float)Math.Cos(rotation), sin = (float)Math.Sin(rotation);
				for (int i = 0; i < 4; i++)
				{
					float fx = i % 2 == 0 ? visible.X : visible.Z;
					float fy = i < 2 ? visible.Y : visible.W;
					Vector2 local = new Vector2(fx * size.X - origin.X * Scale.X, fy * size.Y - origin.Y * Scale.Y);
					Vector2 point = pivot + new Vector2(local.X * cos - local.Y * sin, local.X * sin + local.Y * cos);
					if (scalable)
						point = Vector2.Transform(point, GameRoot.matrix);
					points[i] = new PointStruct()
					{
						positionX = point.X,
						positionY = point.Y,
						colorR = Color.R,
						colorG = Color.G,
						colorB = Color.B,
						colorA = Color.A,
						u = u0 + (u1 - u0) * fx,
						v = v0 + (v1 - v0) * fy
					};
				}
				// the same array is refilled on every read; copy it before reading again
				return points;
			}
		}
	}
}
