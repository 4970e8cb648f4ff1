// Stands in for Unity's UnityEngine.Application: calls to the hosting page go to the Page stand-in.
namespace UnityEngine
{
	public static class Application
	{
		public static void ExternalCall(string functionName, params object[] args)
		{
			Page.Call(functionName, args);
		}
	}
}
