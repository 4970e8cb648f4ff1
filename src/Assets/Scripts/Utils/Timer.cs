using System;

namespace Utils
{
	/// <summary>
	/// A timer that counts up to its duration as it is updated. A duration of -1 never completes.
	/// </summary>
	public class Timer
	{
		#region Delegates

		public Action<Timer> onStart;
		public Action<Timer> onStop;
		public Action<Timer> onUpdate;
		public Action<Timer> onComplete;

		#endregion

		#region Internals

		private bool _loop;

		#endregion

		#region Public properties

		// The time counted so far.
		public float time { get; set; }

		// The time at which the timer completes, or -1 for never.
		public float duration { get; private set; }

		// If true, the timer counts when updated.
		public bool active { get; private set; }

		// If true, the timer reached its duration.
		public bool complete { get; private set; }

		// The part of the duration counted so far, from 0 to 1.
		public float percent
		{
			get { return duration > 0 ? Math.Min(time / duration, 1f) : 0f; }
		}

		#endregion

		#region Constructors

		public Timer(float duration, bool start, bool loop)
		{
			_loop = loop;
			Reset(duration);

			if(start)
			{
				Start();
			}
		}

		#endregion

		#region Public functions

		// Stops the timer and sets it back to zero with the given duration.
		public void Reset(float duration)
		{
			this.duration = duration;
			time = 0;
			active = false;
			complete = false;
		}

		public void Start()
		{
			active = true;

			if(onStart != null)
			{
				onStart(this);
			}
		}

		public void Stop()
		{
			active = false;

			if(onStop != null)
			{
				onStop(this);
			}
		}

		// Counts the given time while active; completes (or loops) when the duration is reached.
		public void Update(float deltaTime)
		{
			if(!active)
			{
				return;
			}

			time += deltaTime;

			bool reached = duration != -1 && time >= duration;
			if(reached)
			{
				time = duration;
			}

			if(onUpdate != null)
			{
				onUpdate(this);
			}

			if(!reached || !active)
			{
				return;
			}

			if(_loop)
			{
				time = 0;
			}
			else
			{
				active = false;
				complete = true;
			}

			if(onComplete != null)
			{
				onComplete(this);
			}
		}

		#endregion
	}
}
