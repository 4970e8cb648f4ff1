// Stands in for Unity's UnityEngine.AnimatorStateInfo (states take no time here, so it holds nothing).
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
	}
}
