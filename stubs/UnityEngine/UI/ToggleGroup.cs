// Stands in for Unity's UnityEngine.UI.ToggleGroup.
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class ToggleGroup : MonoBehaviour
	{
		private readonly List<Toggle> _toggles = new List<Toggle>();

		#region Members

		public void RegisterToggle(Toggle toggle)
		{
			if (!_toggles.Contains(toggle)) _toggles.Add(toggle);
		}

		public void UnregisterToggle(Toggle toggle)
		{
			_toggles.Remove(toggle);
		}

		/// <summary>
		/// Accepts a toggle from outside the group; Unity throws an ArgumentException for one.
		/// </summary>
		public void NotifyToggleOn(Toggle toggle)
		{
			foreach (Toggle other in _toggles.ToArray())
			{
				if (other != toggle && other != null) other.isOn = false;
			}
		}

		public void SetAllTogglesOff()
		{
			foreach (Toggle toggle in _toggles.ToArray())
			{
				if (toggle != null) toggle.isOn = false;
			}
		}

		public bool AnyTogglesOn()
		{
			foreach (Toggle toggle in _toggles)
			{
				if (toggle != null && toggle.isOn) return true;
			}
			return false;
		}

		#endregion
	}
}
