// Stands in for one pending Unity Invoke/InvokeRepeating call.
namespace UnityEngine
{
	internal sealed class Invocation
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal double time;
		internal float repeatRate;
		internal bool cancelled;
	}
}
