// Stands in for the Unity player loop: the host's API to reset the scene and run frames of 1/30 s.
using System;

namespace UnityEngine
{
	public static class Engine
	{
		public static event Action onFrame;
		public static event Action onReset;

		#region Host API

		// Destroys the whole scene, time 0, then onReset (PlayerPrefs and the other static stand-ins clear their state on it).
		public static void Reset()
		{
			SceneState.Clear();
			Resources.ClearCache();
			Time._time = 0;
			Time._frameCount = 0;
			Raise(onReset);
		}

		// One frame: Start, Update, Invokes, coroutines, LateUpdate, onFrame, end of frame, destroys.
		public static void Step()
		{
			Time._frameCount++;
			Time._time = Time._frameCount * Time.frameLength;
			SceneState.RunFrame();
			Raise(onFrame);
			Coroutines.Run(true);
			SceneState.DestroyPending();
		}

		public static void Run(float seconds)
		{
			double end = Time._time + seconds;
			while (Time._time < end - 1e-6)
			{
				Step();
			}
		}

		#endregion

		private static void Raise(Action action)
		{
			if (action == null) return;
			foreach (Action handler in action.GetInvocationList())
			{
				try
				{
					handler();
				}
				catch (Exception e)
				{
					Reflect.Report(e);
				}
			}
		}
	}
}
