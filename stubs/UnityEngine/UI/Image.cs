// Stands in for Unity's UnityEngine.UI.Image.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		public Sprite sprite;
		public float fillAmount = 1f;
	}
}
