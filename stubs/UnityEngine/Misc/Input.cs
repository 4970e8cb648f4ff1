// Stands in for Unity's UnityEngine.Input: the terminal has no mouse (clicks go through EventSystem.Click).
namespace UnityEngine
{
	public static class Input
	{
		public static bool multiTouchEnabled = true;

		public static Vector3 mousePosition { get { return Vector3.zero; } }

		/// <summary>
		/// Always false in this stub, unlike Unity, which reports a press.
		/// </summary>
		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}
	}
}
