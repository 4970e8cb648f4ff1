using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the map's waypoints from the WaypointCreators under a container and finds paths between them.
/// </summary>
public class WaypointManager
{
	#region Internals

	private readonly List<Waypoint> _waypoints;
	private readonly Dictionary<Waypoint, WaypointCreator> _creators;

	#endregion

	#region Constructors

	// Makes a waypoint for each WaypointCreator directly under the container, joined as they name
	// (the map names each connection at both its ends).
	public WaypointManager(Transform container)
	{
		_waypoints = new List<Waypoint>();
		_creators = new Dictionary<Waypoint, WaypointCreator>();
		Dictionary<WaypointCreator, Waypoint> byCreator = new Dictionary<WaypointCreator, Waypoint>();

		foreach(Transform child in container)
		{
			WaypointCreator creator = child.GetComponent<WaypointCreator>();
			Waypoint waypoint = new Waypoint(creator.id, creator.name, creator.transform.position);
			_waypoints.Add(waypoint);
			_creators[waypoint] = creator;
			byCreator[creator] = waypoint;
		}

		foreach(Waypoint waypoint in _waypoints)
		{
			foreach(WaypointCreator connection in _creators[waypoint].connections)
			{
				waypoint.neighbours.Add(byCreator[connection]);
			}
		}
	}

	#endregion

	#region Public functions

	public Waypoint GetWaypointById(int id)
	{
		return _waypoints.Find(x => x.id == id);
	}

	public Waypoint GetWaypointByName(string name)
	{
		return _waypoints.Find(x => x.name == name);
	}

	// Reads the waypoints' positions again from their creators (after the map zoomed or moved).
	public void UpdatePositions()
	{
		foreach(Waypoint waypoint in _waypoints)
		{
			waypoint.position = _creators[waypoint].transform.position;
		}
	}

	// Returns the shortest path by distance from start to end, both included, or null when there is none.
	public List<Waypoint> FindPath(Waypoint start, Waypoint end)
	{
		Dictionary<Waypoint, float> distances = new Dictionary<Waypoint, float>();
		Dictionary<Waypoint, Waypoint> previous = new Dictionary<Waypoint, Waypoint>();
		List<Waypoint> open = new List<Waypoint>();

		distances[start] = 0;
		open.Add(start);

		while(open.Count > 0)
		{
			// Take the open waypoint nearest to the start.
			Waypoint current = open[0];
			foreach(Waypoint waypoint in open)
			{
				if(distances[waypoint] < distances[current])
				{
					current = waypoint;
				}
			}

			open.Remove(current);

			if(current == end)
			{
				break;
			}

			foreach(Waypoint neighbour in current.neighbours)
			{
				float distance = distances[current] + (neighbour.position - current.position).magnitude;
				float known;
				if(!distances.TryGetValue(neighbour, out known) || distance < known)
				{
					distances[neighbour] = distance;
					previous[neighbour] = current;

					if(!open.Contains(neighbour))
					{
						open.Add(neighbour);
					}
				}
			}
		}

		if(!distances.ContainsKey(end))
		{
			return null;
		}

		List<Waypoint> path = new List<Waypoint>();
		for(Waypoint waypoint = end; waypoint != start; waypoint = previous[waypoint])
		{
			path.Add(waypoint);
		}

		path.Add(start);
		path.Reverse();
		return path;
	}

	#endregion
}
