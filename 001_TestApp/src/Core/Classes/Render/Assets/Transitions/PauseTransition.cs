/*
 * Shows nothing and finishes once more than duration milliseconds have passed since its start
 * time.
 */
using System;

namespace Core.Classes.Render.Assets.Transitions
{
    public class PauseTransition : Transition
    {
        public override void Update(TimeSpan time)
        {
            base.Update(time);

            // Until a start time is set, the transition never finishes.
            if (start_time.HasValue)
            {
                if ((time - start_time.Value).TotalMilliseconds > duration)
                {
                    FinishTransition();
                }
            }
        }
    }
}
