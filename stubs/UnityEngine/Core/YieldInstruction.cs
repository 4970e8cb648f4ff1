// Stands in for Unity's UnityEngine.YieldInstruction: what a coroutine may yield.
namespace UnityEngine
{
	public class YieldInstruction
	{
	}
}
