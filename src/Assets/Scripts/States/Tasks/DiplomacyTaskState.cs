using SimpleJSON;

/// <summary>
/// The state of the diplomacy task.
/// </summary>
public class DiplomacyTaskState : BaseTaskState
{
	// The delegate that has been chosen by the player in the game. This value does not record which
	// delegate is correct, only which delegate was selected.
	public enum SelectedDelegate
	{
		None,
		President,
		SecretaryOfState
	}

	public SelectedDelegate selectedDelegate { get { return (SelectedDelegate)json["selectedDelegate"].AsInt; } set { json["selectedDelegate"].AsInt = (int)value; } }

	// Constructor.
	public DiplomacyTaskState()
	{
		// The base constructor has already created json, so this setter has a node to write into.
		// None is stored as 0.
		selectedDelegate = SelectedDelegate.None;
	}
}
