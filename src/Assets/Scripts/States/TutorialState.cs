using System;
using SimpleJSON;

/// <summary>
/// The state of the a single tutorial message in the game.
/// </summary>
public class TutorialState : IState
{
	// Internals
	public JSONNode json { get; set; }

	// Constructor.
	public TutorialState(string id)
	{
		// Both constructors create the node before writing defaults. They differ only in the
		// starting id.
		json = new JSONClass();

		// Init defaults.
		this.id = id;
		isCompleted = false;
	}
	public TutorialState()
	{
		json = new JSONClass();

		// Init defaults.
		id = String.Empty;
		isCompleted = false;
	}

	// The ID of the tutorial task.
	public string id { get { return json["id"]; } set { json["id"] = value; } }

	// If true, this tutorial task has been completed.
	public bool isCompleted { get { return json["isCompleted"].AsBool; } set { json["isCompleted"].AsBool = value; } }
}
