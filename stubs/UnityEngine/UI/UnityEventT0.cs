// Stands in for Unity's UnityEngine.Events.UnityEvent<T0>.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent<T0>
	{
		private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

		#region Listeners

		public void AddListener(UnityAction<T0> call)
		{
			_listeners.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call)
		{
			// Removes one match only; Unity's RemoveListener removes every match.
			_listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		public void Invoke(T0 arg0)
		{
			foreach (UnityAction<T0> call in _listeners.ToArray())
			{
				call(arg0);
			}
		}

		#endregion
	}
}
