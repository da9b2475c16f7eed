/*
 * Generates the vertices for one random background. Every random value comes from the Random
 * passed in, so the same seed yields the same triangles.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Core.Classes.Render
{
	public static class DynamicTextureHelper
	{
		//triangles covering a 1024x1024 render target with slanted stripes whose edges are sine curves, in two shades of a random colour darkening downwards
		public static VertexPositionColor[] StripedCurvedTexture(Random rand)
		{
			const int size = AtlasTexture.PageSize;
			const int columns = 32;
			List<VertexPositionColor> vertices = new List<VertexPositionColor>();
			Color color = new Color(rand.Next(80, 220), rand.Next(80, 220), rand.Next(80, 220));
			Color shade = Color.Lerp(color, Color.White, 0.15f);
			int stripes = rand.Next(6, 12);
			// Height of one stripe: 8 stripes give 128.
			float stripe = size / (float)stripes;
			float slope = (float)(rand.NextDouble() - 0.5);
			float amplitude = stripe * 0.4f * (float)rand.NextDouble();
			float frequency = (float)(rand.NextDouble() * 3 + 1) * MathHelper.TwoPi / size;
			// Extra stripes are added above and below because the slope shifts each edge by up to
			// half the page at the far side; with slope 0.5 and 128-unit stripes this gives 4 + 1
			// = 5.
			int extra = (int)Math.Ceiling(Math.Abs(slope) * size / stripe) + 1;
			// One random phase per edge, stripes + 2 * extra + 1 of them, looked up at k + extra
			// because k starts at -extra.
			float[] phases = new float[stripes + 2 * extra + 1];
			for (int k = 0; k < phases.Length; k++)
				phases[k] = (float)rand.NextDouble() * MathHelper.TwoPi;
			Func<int, float, Vector3> edge = (k, x) => new Vector3(x, k * stripe + slope * x + amplitude * (float)Math.Sin(x * frequency + phases[k + extra]), 0);
			// Darkens by up to 35 percent, and the clamp keeps vertices outside the page from
			// going past that.
			Func<Vector3, Color, VertexPositionColor> vertex = (p, c) => new VertexPositionColor(p, Color.Lerp(c, Color.Black, MathHelper.Clamp(p.Y / size, 0, 1) * 0.35f));
			for (int k = -extra; k < stripes + extra; k++)
			{
				Color c = (k & 1) == 0 ? color : shade;
				for (int i = 0; i < columns; i++)
				{
					float x0 = i * size / (float)columns, x1 = (i + 1) * size / (float)columns;
					VertexPositionColor top_left = vertex(edge(k, x0), c), top_right = vertex(edge(k, x1), c);
					VertexPositionColor bottom_left = vertex(edge(k + 1, x0), c), bottom_right = vertex(edge(k + 1, x1), c);
					//clockwise on screen, as the renderer culls the other winding
					vertices.AddRange(new VertexPositionColor[] { top_left, top_right, bottom_left, top_right, bottom_right, bottom_left });
				}
			}
			return vertices.ToArray();
		}
	}
}
