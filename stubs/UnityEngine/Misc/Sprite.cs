// Stands in for Unity's UnityEngine.Sprite: a blank placeholder (there is no art here).
namespace UnityEngine
{
	public sealed class Sprite : Object
	{
	}
}
