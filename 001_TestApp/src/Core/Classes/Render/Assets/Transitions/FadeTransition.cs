/*
 * Fades an asset's alpha linearly from 0 up to the alpha it had at its first Update, or back down
 * when reverse is set. It finishes on reaching the end value.
 */
using Core.Classes.Platform;
using Core.Classes.Render.Assets;
using System;
using Microsoft.Xna.Framework;

namespace Core.Classes.Render.Assets.Transitions
{
	public class FadeTransition : Transition
	{
		public enum FadeType {
			In,
			Out,
		}
		public FadeType type;
		Microsoft.Xna.Framework.Color? start_color = null;
		int max_alpha;

		public override void Begin ()
		{
			base.Begin ();
		}

		public override Transition Clone ()
		{
			FadeTransition result = (FadeTransition)base.Clone ();
			result.type = type;
			return result;
		}

		public override void Update (TimeSpan time)
		{
			base.Update (time);

			if (start_color == null) {
				start_color = asset.Color;
				max_alpha = asset.Color.A;
			}

			// Equals max_alpha × (elapsed − pause) / duration, clamped to 0..max_alpha. With
			// max_alpha 255, duration 500, pause 1 and 251 ms elapsed it gives 127.
			int value = (int) Math.Min (Math.Max (max_alpha / (duration / ((time - start_time.Value).TotalMilliseconds - this.pause)), 0), max_alpha);
			if (reverse)
				value = max_alpha - value;

			// FromNonPremultiplied also scales the RGB channels by the new alpha.
			asset.Color = Microsoft.Xna.Framework.Color.FromNonPremultiplied(start_color.Value.R, start_color.Value.G, start_color.Value.B, value);
			
			if (asset.Color.A >= max_alpha && !reverse || asset.Color.A <= 0 && reverse){
				FinishTransition ();
			}
		}
	}
}
