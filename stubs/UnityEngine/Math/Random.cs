// Stands in for Unity's UnityEngine.Random (a System.Random, made anew when the engine resets).
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random _random = new System.Random();

		static Random()
		{
			Engine.onReset += HandleEngineReset;
		}

		#region Values

		public static float value { get { return (float)_random.NextDouble(); } }

		// Max exclusive, as Unity's integer Range.
		public static int Range(int min, int max)
		{
			return min < max ? _random.Next(min, max) : min;
		}

		#endregion

		#region Handlers

		private static void HandleEngineReset()
		{
			_random = new System.Random();
		}

		#endregion
	}
}
