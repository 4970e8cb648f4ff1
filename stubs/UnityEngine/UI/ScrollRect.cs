// Stands in for Unity's UnityEngine.UI.ScrollRect (keeps the scroll position it is given).
namespace UnityEngine.UI
{
	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition = 1f;
	}
}
