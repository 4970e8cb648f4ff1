// Stands in for Unity's UnityEngine.Camera: nothing is drawn here.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public RenderTexture targetTexture;

		// Unity's main camera is the one tagged MainCamera; the stand-in has no tags, so there is none.
		public static Camera main { get { return null; } }

		public void Render()
		{
			// The stand-in has no renderer: the screen is what EventSystem.Look prints.
		}
	}
}
