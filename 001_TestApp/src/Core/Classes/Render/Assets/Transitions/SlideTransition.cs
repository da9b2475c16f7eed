/*
 * Moves an asset in a straight line between a start point and its destination over duration,
 * optionally eased, then finishes. Start and destination are fixed on the first Update.
 */
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using System;
using Microsoft.Xna.Framework;

namespace Core.Classes.Render.Assets.Transitions
{
	public class SlideTransition : Transition
	{
		public enum Direction
		{
			Top,
			Left,
			Right,
			Bottom,
			Up = Top, UP = Top, Top2Bottom = Top, // the names tell the edge the asset slides in from (Up, Down) or its motion (Top2Bottom, Bottom2Top)
			Down = Bottom, DOWN = Bottom, Bottom2Top = Bottom,
			LEFT = Left, RIGHT = Right, OUT = Right // OUT: the comic's skip button, at the right edge, slides in from and out to the right
		}
		public enum Easing {
			In,
			None
		}

		public Direction direction;
		
		public Easing easing;
		
		Vector2 position;
		public Microsoft.Xna.Framework.Vector2? destination;

		bool began = false;

		public override void Begin ()
		{
			base.Begin ();
		}

		public override Transition Clone ()
		{
			SlideTransition result = (SlideTransition)base.Clone ();
			result.direction = direction;
			result.easing = easing;
			return result;
		}

		public override void Update (TimeSpan time)
		{
			base.Update (time);
			
			if (!began) {
				began = true;
				// Without a preset destination, the asset's current position becomes the target
				// and the start lies just beyond the chosen screen edge. size shifts horizontal
				// starts by the alignment offset, so a centered asset 100 wide sliding from the
				// left starts at x = −50, with its right edge at 0.
				if (destination == null) {
					destination = asset.Position;
					int size = 0;
					switch (asset.Align) {
					case Asset.RenderAlign.Center:
						size = asset.Rectangle.Width / 2;
						break;
					case Asset.RenderAlign.Right:
						size = asset.Rectangle.Width;
						break;
					}
					switch (direction) {
					case Direction.Left:
						position = new Microsoft.Xna.Framework.Vector2 (size - asset.Rectangle.Width, destination.Value.Y);
						break;
					case Direction.Right:
						position = new Microsoft.Xna.Framework.Vector2 (GameRoot.width + size, destination.Value.Y);
						break;
					case Direction.Bottom:
						position = new Microsoft.Xna.Framework.Vector2 (destination.Value.X, GameRoot.height);
						break;
					case Direction.Top:
						position = new Microsoft.Xna.Framework.Vector2 (destination.Value.X, -asset.Rectangle.Height);
						break;
					}
				} else
					position = asset.Position;
			}

			// Progress is elapsed minus pause over duration, clamped to 0..1. Going forward, 0
			// puts the asset at the start and 1 at the destination; reverse runs from the
			// destination back to the start.
			float value = (float)Math.Max (Math.Min (((time - this.start_time.Value).TotalMilliseconds - this.pause) / duration, 1),0);

			// Easing.In uses EaseOut with power 2, which is 1 − (1 − s)² and decelerates: s = 0.5
			// gives 0.75.
			if(easing == Easing.In)
				value = EaseOut(value, 2);
			asset.Position = destination.Value - (destination.Value - position) * (reverse ? value : 1 - value);

			if(value >= 1)
				FinishTransition ();
		}
		
		public static float EaseIn (double s, int power)
		{
			return (float)Math.Pow(s,power);
		}
		
		/// <summary>
		/// The sign keeps the curve at 0 for s = 0 and at 1 for s = 1 for even and odd powers
		/// alike. Power 3 gives (s − 1)³ + 1, which is 0.875 at s = 0.5.
		/// </summary>
		public static float EaseOut (double s, float power)
		{
			int sign = power % 2f == 0 ? -1 : 1;
			return (float)(sign*(Math.Pow(s-1,power) + sign));
		}
		/// <summary>
		/// The first half is EaseIn of 2s, halved, and the second half mirrors it. With power 2, s
		/// = 0.75 gives 0.875.
		/// </summary>
		public static float EaseInOut (double s, int power)
		{
			s*=2;
			if(s<1) {
				return EaseIn(s,power)/2;
			}
			int sign = power%2==0 ? -1 : 1;
			return (float)(sign/2.0*(Math.Pow(s - 2,power) + sign * 2));
		}
	}
}
