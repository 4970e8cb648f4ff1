using System;
using SimpleJSON;

/// <summary>
/// The state of the scheuled events that are contained in a mailbox.
/// </summary>
public class EventState : IState
{
	// Generates and returns a new ID for an event.
	private static int _lastID = 0;
	/// <summary>
	/// This counter is shared by the whole process. The first ID is 1, then 2, 3 and so on, and the
	/// count starts again on each run.
	/// </summary>
	public static int GenerateID()
	{
		_lastID++;
		return _lastID;
	}

	// Internals.
	public JSONNode json { get; set; }

	// Constructor.
	public EventState()
	{
		// The node must exist before the defaults below. Every property reads and writes a key of
		// it, so the key names are the saved format, and renaming one loses existing values.
		json = new JSONClass();

		// Init defaults.
		id = GenerateID();
		contentId = String.Empty;
		taskType = TaskType.Bill;
		// Enums are stored as ints. Reordering GameEventType or TaskType changes the meaning of
		// saved states.
		type = GameEventType.CongressExpirationEvent;
		hasFired = false;
		isComplete = false;
		time = -1;
	}

	// The ID of this state.
	public int id { get { return json["id"].AsInt; } set { json["id"].AsInt = value; } }

	// The ID of another state. Useful in case EventState contains an internal reference to another EventState.
	public int otherId { get { return json["otherId"].AsInt; } set { json["otherId"].AsInt = value; } }

	// The event type.
	public GameEventType type { get { return (GameEventType)json["type"].AsInt; } set { json["type"].AsInt = (int)value; } }

	// If true, this event has been fired and the associated Event Panel has been closed.
	public bool hasFired { get { return json["hasFired"].AsBool; } set { json["hasFired"].AsBool = value; } }

	// If true, this event is complete. A task that is complete cannot be completed again until the next game turn.
	// Aide tasks are always completed.
	public bool isComplete { get { return json["isComplete"].AsBool; } set { json["isComplete"].AsBool = value; } }

	// The game time at which this event should occur.
	public float time { get { return json["time"].AsFloat; } set { json["time"].AsFloat = value; } }

	// The content ID associated with this event.
	public string contentId { get { return json["contentId"]; } set { json["contentId"] = value; } }

	// The task type associated with this event.
	public TaskType taskType { get { return (TaskType)json["taskType"].AsInt; } set { json["taskType"].AsInt = (int)value; } }
}
