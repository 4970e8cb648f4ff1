// Stands in for Unity's UnityEngine.Gizmos: editor drawings, which the stand-in has no editor to show.
namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color = Color.white;

		public static void DrawWireSphere(Vector3 center, float radius)
		{
			// Gizmos show only in Unity's scene view; there is none here.
		}
	}
}
