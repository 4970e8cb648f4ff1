// Stands in for Unity's UnityEngine.RectTransformUtility (screen-space canvases: screen point = world point).
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector3 local = rect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
			return rect.rect.Contains(new Vector2(local.x, local.y));
		}
	}
}
