// Stands in for Unity's UnityEngine.Screen: the stand-in's screen is 1024x768.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}
}
