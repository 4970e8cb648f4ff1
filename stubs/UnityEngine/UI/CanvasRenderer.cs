// Stands in for Unity's UnityEngine.CanvasRenderer (keeps the alpha a graphic is drawn with).
namespace UnityEngine
{
	public class CanvasRenderer : Component
	{
		private float _alpha = 1f;

		public float GetAlpha()
		{
			return _alpha;
		}

	}
}
