// Stands in for Unity's UnityEngine.Events.UnityEvent.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public class UnityEvent
	{
		private readonly List<UnityAction> _listeners = new List<UnityAction>();

		#region Listeners

		public void AddListener(UnityAction call)
		{
			_listeners.Add(call);
		}

		public void RemoveListener(UnityAction call)
		{
			// Removes one match only; Unity's RemoveListener removes every match.
			_listeners.Remove(call);
		}

		public void RemoveAllListeners()
		{
			_listeners.Clear();
		}

		public void Invoke()
		{
			foreach (UnityAction call in _listeners.ToArray())
			{
				call();
			}
		}

		#endregion
	}
}
