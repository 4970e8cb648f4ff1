using UnityEngine;

// Basically, for when a waypoint is done automatically, you don't need to disable it yourself
public class DisableOnWaypoint : MonoBehaviour 
{
	[SerializeField] private WaypointCreator[] _waypoints;

	private void Awake() 
	{
		// Needs ViewManager and the gameplay view to exist before this Awake runs.
		var gameView = ViewManager.instance.GetView<GameplayView>();
		gameView.player.onCurrentWaypointChanged += HandleWaypointChanged;
	}

	/// <summary>
	/// The object stays active unless the new waypoint's id matches one in _waypoints. An empty
	/// array keeps it active.
	/// </summary>
	private void HandleWaypointChanged(Waypoint waypoint) 
	{
		foreach (WaypointCreator w in _waypoints) 
		{
			if (w.id == waypoint.id) 
			{
				gameObject.SetActive(false);
				return;
			}
		}

		gameObject.SetActive(true);
	}
}
