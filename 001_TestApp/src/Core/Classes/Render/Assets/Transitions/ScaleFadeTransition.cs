/*
 * Adds to the fade a uniform scale from zero up to the scale captured in Begin, so asset must be
 * set before Begin; reverse shrinks it instead.
 */
using Core.Classes.Render.Assets;
using System;
using Microsoft.Xna.Framework;

namespace Core.Classes.Render.Assets.Transitions
{
	public class ScaleFadeTransition : FadeTransition
	{
		Vector2 start_scale;

		public override void Begin()
		{
			base.Begin();
            start_scale = asset.Scale;
		}

		public override void Update(TimeSpan time)
		{

			base.Update(time);

			// With duration 400, pause 1 and 201 ms elapsed this is 0.5, half scale. Finishing is
			// left to the fade.
			float value = (float)Math.Max(Math.Min(((time - start_time.Value).TotalMilliseconds - pause) / duration,1),0);

			asset.Scale = new Vector2(reverse?1 - value : value) * start_scale;
		}
	}

}
