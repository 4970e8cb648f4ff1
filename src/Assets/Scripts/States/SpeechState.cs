using System;
using SimpleJSON;

/// <summary>
/// The state of the congress event.
/// </summary>
public class SpeechState : IState
{
	public JSONNode json { get; set; }

	// Constructor.
	public SpeechState()
	{
		// The node is created first because every setter writes into it. The issue is stored as
		// the integer value of IssueType.
		json = new JSONClass();

		// Init defaults.
		id = String.Empty;
		isCompleted = false;
		issue = IssueType.Deficit;
	}

	// The ID of the speech option.
	public string id { get { return json["id"]; } set { json["id"] = value; } }

	// If true then this speech has been completed.
	public bool isCompleted { get { return json["isCompleted"].AsBool; } set { json["isCompleted"].AsBool = value; } }

	// The issue selected by the player from the given options.
	public IssueType issue { get { return (IssueType)json["issue"].AsInt; } set { json["issue"].AsInt = (int)value; } }
}
