// Stands in for Unity's UnityEngine.UI.Slider.
namespace UnityEngine.UI
{
	public class Slider : Selectable
	{
		public float value;
	}
}
