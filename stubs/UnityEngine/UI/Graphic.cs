// Stands in for Unity's UnityEngine.UI.Graphic.
namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : MonoBehaviour
	{
		public Color color = Color.white;

		public CanvasRenderer canvasRenderer
		{
			get
			{
				CanvasRenderer canvasRenderer = GetComponent<CanvasRenderer>();
				return canvasRenderer != null ? canvasRenderer : gameObject.AddComponent<CanvasRenderer>();
			}
		}
	}
}
