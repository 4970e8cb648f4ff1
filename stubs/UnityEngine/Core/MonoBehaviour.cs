// Stands in for Unity's UnityEngine.MonoBehaviour: coroutines and Invoke by method name.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		#region Coroutines

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Coroutines.Start(this, routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return StartCoroutine(methodName, null);
		}

		public Coroutine StartCoroutine(string methodName, object value)
		{
			MethodInfo method = Reflect.FindMethod(GetType(), methodName);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			object[] args = method.GetParameters().Length == 0 ? null : new object[] { value };
			return Coroutines.Start(this, (IEnumerator)method.Invoke(this, args), methodName);
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) Coroutines.Stop(routine);
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Coroutines.Stop(this, routine);
		}

		public void StopCoroutine(string methodName)
		{
			Coroutines.Stop(this, methodName);
		}

		public void StopAllCoroutines()
		{
			Coroutines.StopAll(this);
		}

		#endregion

		#region Invoke

		public void Invoke(string methodName, float time)
		{
			Invocations.Add(this, methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Invocations.Add(this, methodName, time, repeatRate);
		}

		public void CancelInvoke()
		{
			Invocations.Cancel(this, null);
		}

		public void CancelInvoke(string methodName)
		{
			Invocations.Cancel(this, methodName);
		}

		public bool IsInvoking(string methodName)
		{
			return Invocations.IsInvoking(this, methodName);
		}

		#endregion
	}
}
