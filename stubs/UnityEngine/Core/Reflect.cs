// Stands in for Unity's messaging: finds and calls methods by name, reports exceptions as Unity logs them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Reflect
	{
		private const BindingFlags declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private static readonly Dictionary<(Type, string), MethodInfo> _lifecycle = new Dictionary<(Type, string), MethodInfo>();

		// A method of that name with no or one parameter, the most derived first.
		internal static MethodInfo FindMethod(Type type, string name)
		{
			for (Type current = type; current != null && current != typeof(object); current = current.BaseType)
			{
				foreach (MethodInfo method in current.GetMethods(declared))
				{
					if (method.Name == name && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1) return method;
				}
			}
			return null;
		}

		private static MethodInfo FindLifecycle(Type type, string name)
		{
			MethodInfo found;
			if (_lifecycle.TryGetValue((type, name), out found)) return found;
			for (Type current = type; current != null && found == null && current != typeof(object); current = current.BaseType)
			{
				found = current.GetMethod(name, declared, null, Type.EmptyTypes, null);
			}
			_lifecycle[(type, name)] = found;
			return found;
		}

		internal static void CallLifecycle(Behaviour behaviour, string name)
		{
			MethodInfo method = FindLifecycle(behaviour.GetType(), name);
			if (method == null) return;
			IEnumerator routine = Call(behaviour, method, null) as IEnumerator;
			MonoBehaviour monoBehaviour = behaviour as MonoBehaviour;
			if (routine != null && (object)monoBehaviour != null) Coroutines.Start(monoBehaviour, routine, null);
		}

		internal static object Call(object target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Report(e.InnerException ?? e);
			}
			return null;
		}

		// As Unity: an exception in a script is logged and the frame goes on.
		internal static void Report(Exception e)
		{
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}
	}
}
