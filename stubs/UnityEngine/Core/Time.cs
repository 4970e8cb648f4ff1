// Stands in for Unity's UnityEngine.Time: virtual game time, a frame is 1/30 s.
namespace UnityEngine
{
	public static class Time
	{
		internal const double frameLength = 1.0 / 30.0;

		internal static double _time;
		internal static int _frameCount;

		#region Properties

		public static float time { get { return (float)_time; } }
		public static float deltaTime { get { return (float)frameLength; } }
		public static float fixedDeltaTime { get { return 0.02f; } }
		public static int frameCount { get { return _frameCount; } }

		#endregion
	}
}
