/*
 * Base for timed animations of an asset. Begin resets the state and each Update receives the
 * current time. The first Update fixes start_time, so timing starts at the first frame, not at
 * Begin. Subclasses call FinishTransition, which sets finished and runs callback.
 */
using System;
using Core.Classes.Render.Assets;

namespace Core.Classes.Render.Assets {
	public class Transition
	{
        public int pause = 1;
		public int duration;
		public TimeSpan? start_time;
		public Asset asset;
		public bool finished = false;
		public bool reverse = false;
		public delegate void TransitionCall();
		public TransitionCall callback;

		public virtual void Begin () {
			finished = false;
		    start_time = null;
		}

		public virtual void Begin(TransitionCall callback)
		{
			this.Begin ();
			this.callback = callback;
		}

		public virtual void Update (TimeSpan time) {
			if (start_time == null) {
				start_time = time;
			}
		}
		protected void FinishTransition () {
			finished = true;
			if (callback != null)
				callback ();
		}
		/// <summary>
		/// Creates an instance of the runtime type, so subclasses need a public parameterless
		/// constructor. Only pause, duration and reverse are copied, not asset or callback.
		/// </summary>
		public virtual Transition Clone () {
			Transition result = (Transition)System.Activator.CreateInstance (this.GetType ());
			result.pause = pause;
			result.duration = duration;
			result.reverse = reverse;
			return result;
		}
	}
}
