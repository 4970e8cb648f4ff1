// Stands in for Unity's UnityEngine.WaitForEndOfFrame: a coroutine resumes at the end of this frame.
namespace UnityEngine
{
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}
}
