// Stands in for Unity's Invoke scheduler: methods called by name at a game time, repeating if asked.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Invocations
	{
		private static readonly List<Invocation> _pending = new List<Invocation>();

		internal static void Add(MonoBehaviour owner, string methodName, float time, float repeatRate)
		{
			_pending.Add(new Invocation { owner = owner, methodName = methodName, time = Time._time + time, repeatRate = repeatRate });
		}

		internal static void Cancel(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation invocation in _pending)
			{
				if (ReferenceEquals(invocation.owner, owner) && (methodName == null || invocation.methodName == methodName)) invocation.cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string methodName)
		{
			foreach (Invocation invocation in _pending)
			{
				if (!invocation.cancelled && ReferenceEquals(invocation.owner, owner) && invocation.methodName == methodName) return true;
			}
			return false;
		}

		internal static void Run()
		{
			foreach (Invocation invocation in _pending.ToArray())
			{
				if (invocation.cancelled || !Object.IsAlive(invocation.owner) || Time._time < invocation.time - 1e-6) continue;
				if (invocation.repeatRate > 0f) invocation.time += invocation.repeatRate;
				else invocation.cancelled = true;
				MethodInfo method = Reflect.FindMethod(invocation.owner.GetType(), invocation.methodName);
				if (method == null || method.GetParameters().Length > 0)
				{
					Debug.LogError("Trying to Invoke method: " + invocation.owner.GetType().Name + "." + invocation.methodName + " couldn't be called.");
					invocation.cancelled = true;
					continue;
				}
				Reflect.Call(invocation.owner, method, null);
			}
			_pending.RemoveAll(invocation => invocation.cancelled || !Object.IsAlive(invocation.owner));
		}

		internal static void Clear()
		{
			_pending.Clear();
		}
	}
}
