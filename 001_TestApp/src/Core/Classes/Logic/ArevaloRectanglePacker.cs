using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Core.Classes.Logic
{
	// Packs rectangles into a fixed area by Javier Arevalo's anchor method: each placed rectangle adds anchors at its
	// top right and bottom left corners; a new rectangle goes to the first free anchor (anchors sorted by X + Y) and is
	// then pushed left or up as far as it can go.
	public class ArevaloRectanglePacker
	{
		int packing_width;
		int packing_height;
		/// <summary>
		/// Starts with one anchor at the origin. Anchors stay sorted by X + Y ascending, so the
		/// first fit is the one nearest the top-left.
		/// </summary>
		List<Point> anchors = new List<Point>() { Point.Zero };
		List<Rectangle> packed = new List<Rectangle>();

		public ArevaloRectanglePacker(int width, int height)
		{
			packing_width = width;
			packing_height = height;
		}

		public Point Pack(int width, int height)
		{
			Point placement;
			if (!TryPack(width, height, out placement))
				throw new Exception("Rectangle " + width + "x" + height + " does not fit in the packing area");
			return placement;
		}

		public bool TryPack(int width, int height, out Point placement)
		{
			int index = anchors.FindIndex(anchor => IsFree(new Rectangle(anchor.X, anchor.Y, width, height)));
			if (index == -1)
			{
				placement = Point.Zero;
				return false;
			}
			placement = anchors[index];
			anchors.RemoveAt(index);

			Rectangle moved = new Rectangle(placement.X, placement.Y, width, height);
			// The slides left and up are each measured from the anchor, and the longer one wins,
			// with ties going up. Anchor (10,5) sliding left to 4 (6 units) and up to 2 (3 units)
			// is placed at (4,5).
			while (moved.X > 0 && IsFree(new Rectangle(moved.X - 1, moved.Y, width, height)))
				moved.X--;
			int left = moved.X;
			moved.X = placement.X;
			while (moved.Y > 0 && IsFree(new Rectangle(moved.X, moved.Y - 1, width, height)))
				moved.Y--;
			if (placement.X - left > placement.Y - moved.Y)
				placement.X = left;
			else
				placement.Y = moved.Y;

			// The used anchor is gone even if the rectangle moved. The new anchors come from its
			// final corners and are not checked for duplicates.
			AddAnchor(new Point(placement.X + width, placement.Y));
			AddAnchor(new Point(placement.X, placement.Y + height));
			packed.Add(new Rectangle(placement.X, placement.Y, width, height));
			return true;
		}

		bool IsFree(Rectangle rectangle)
		{
			if (rectangle.X < 0 || rectangle.Y < 0 || rectangle.Right > packing_width || rectangle.Bottom > packing_height)
				return false;
			return !packed.Exists(other => other.Intersects(rectangle));
		}

		void AddAnchor(Point anchor)
		{
			// Inserts before the first larger sum, so anchors with equal sums keep their insertion
			// order.
			int index = anchors.FindIndex(other => other.X + other.Y > anchor.X + anchor.Y);
			anchors.Insert(index == -1 ? anchors.Count : index, anchor);
		}
	}
}
