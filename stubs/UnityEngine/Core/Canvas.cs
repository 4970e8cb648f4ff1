// Stands in for Unity's UnityEngine.Canvas: a plain component; the screen is what lies under active canvases.
namespace UnityEngine
{
	public sealed class Canvas : Behaviour
	{
	}
}
