// Stands in for Unity's UnityEngine.EventSystems.PointerEventData (the terminal's pointer: no position).
namespace UnityEngine.EventSystems
{
	public class PointerEventData
	{
		// The object the pointer pressed.
		public GameObject pointerPress;

		public PointerEventData(GameObject pointerPress)
		{
			this.pointerPress = pointerPress;
		}
	}
}
