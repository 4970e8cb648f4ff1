// Stands in for Unity's UnityEngine.UI.Toggle.
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class Toggle : Selectable
	{
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		[SerializeField] private bool _isOn;
		[SerializeField] private ToggleGroup _group;

		// Not a serialized field: each toggle, and each clone of one, has its own listeners.
		private ToggleEvent _onValueChanged = new ToggleEvent();

		#region Properties

		public ToggleEvent onValueChanged
		{
			get { return _onValueChanged; }
			set { _onValueChanged = value; }
		}

		public ToggleGroup group
		{
			get { return _group; }
			set
			{
				if (_group != null) _group.UnregisterToggle(this);
				_group = value;
				if (_group != null)
				{
					_group.RegisterToggle(this);
					if (_isOn) _group.NotifyToggleOn(this);
				}
			}
		}

		// Turning one on turns the others of its group off (their events first), then raises this one's event.
		public bool isOn
		{
			get { return _isOn; }
			set
			{
				if (_isOn == value) return;
				_isOn = value;
				if (_isOn && _group != null) _group.NotifyToggleOn(this);
				_onValueChanged.Invoke(_isOn);
			}
		}

		#endregion

		#region Hooks

		// A clone joins its cloned group.
		private void Awake()
		{
			if (_group != null) _group.RegisterToggle(this);
		}

		private void OnDestroy()
		{
			if (_group != null) _group.UnregisterToggle(this);
		}

		#endregion
	}
}
