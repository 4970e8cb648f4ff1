// Stands in for the Google Analytics V4 plugin's EventHitBuilder: one event hit, built fluently.
public class EventHitBuilder
{
	private string _eventCategory = string.Empty;
	private string _eventAction = string.Empty;

	#region Builder

	public EventHitBuilder SetEventCategory(string eventCategory)
	{
		_eventCategory = eventCategory;
		return this;
	}

	public EventHitBuilder SetEventAction(string eventAction)
	{
		_eventAction = eventAction;
		return this;
	}

	#endregion

	#region Stand-in

	// Stand-in only: the hit's category.
	public string eventCategory
	{
		get { return _eventCategory; }
	}

	// Stand-in only: the hit's action.
	public string eventAction
	{
		get { return _eventAction; }
	}

	public override string ToString()
	{
		return "event category=" + _eventCategory + " action=" + _eventAction;
	}

	#endregion
}
