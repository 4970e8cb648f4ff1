// Stands in for Unity's UnityEngine.UI.InputField (its text is set by EventSystem.Type).
namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		public string text = "";
	}
}
