using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A point of the map the player walks between, made by the WaypointManager from a WaypointCreator.
/// </summary>
public class Waypoint
{
	#region Public properties

	public int id { get; private set; }
	public string name { get; private set; }
	public Vector2 position { get; set; }
	public List<Waypoint> neighbours { get; private set; }

	#endregion

	#region Constructors

	public Waypoint(int id, string name, Vector2 position)
	{
		this.id = id;
		this.name = name;
		this.position = position;
		neighbours = new List<Waypoint>();
	}

	#endregion
}
