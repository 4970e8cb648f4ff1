// Stands in for Unity's UnityEngine.Behaviour: a component that can be enabled, with the lifecycle calls.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		[SerializeField] private bool m_Enabled = true;
		internal bool _awoken;
		internal bool _onEnabled;
		internal bool _started;

		#region Properties

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if ((object)_gameObject == null || !_gameObject.isLive || !_awoken) return;
				if (value) SceneState.Enable(this);
				else SceneState.Disable(this);
			}
		}

		public bool isActiveAndEnabled { get { return _onEnabled; } }

		#endregion
	}
}
