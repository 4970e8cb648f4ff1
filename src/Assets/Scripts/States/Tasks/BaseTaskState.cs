using System;
using SimpleJSON;

/// <summary>
/// The base task state containing information required by bills, diplomacy, and military tasks.
/// </summary>
public class BaseTaskState : IState
{
	/// <summary>
	/// Saved as an integer in json. Add new members at the end so stored values keep their meaning.
	/// </summary>
	public enum State
	{
		Available,
		Ready,
		Complete,
		Failed
	}

	// Internals
	public virtual JSONNode json { get; set; }

	// Constructor.
	public BaseTaskState()
	{
		// These defaults are written before any subclass constructor runs. Subclasses add their
		// own keys to the same node.
		json = new JSONClass();

		// Init defaults.
		this.id = String.Empty;
		this.type = TaskType.Bill;
		this.state = State.Available;
	}

	// The ID of this task.
	public string id { get { return json["id"]; } set { json["id"] = value; } }

	// The type of task.
	public TaskType type { get { return (TaskType)json["type"].AsInt; } set { json["type"].AsInt = (int)value; } }

	// The state of the task. The values are in the State enum above.
	public State state { get { return (State)json["state"].AsInt; } set { json["state"].AsInt = (int)value; } }
}
