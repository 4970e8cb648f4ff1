/// <summary>
/// Pairs a war's id attribute with its description text for GetWar lookups.
/// </summary>
public class WarContent {
	public string id             { get; private set; }
	public string description  { get; private set; }

	public WarContent(string id, string description) 
	{
		this.id = id;
		this.description = description;
	}
}
