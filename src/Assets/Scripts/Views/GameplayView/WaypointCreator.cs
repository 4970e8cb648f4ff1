using UnityEngine;

/// <summary>
/// Places a waypoint of the map (under GameplayView's waypoint container) and names the waypoints it connects to.
/// </summary>
public class WaypointCreator : MonoBehaviour
{
	#region Editor

	// The waypoint's id, kept in the save as where the player stands.
	[SerializeField]
	private int _id;

	// The waypoints the player can walk to from this one (each also names this one).
	[SerializeField]
	private WaypointCreator[] _connections;

	#endregion

	#region Public properties

	public int id { get { return _id; } }
	public WaypointCreator[] connections { get { return _connections; } }

	#endregion
}
