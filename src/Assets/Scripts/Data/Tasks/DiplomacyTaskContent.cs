/// <summary>
/// Describes a diplomacy task built from one diplomacy XML entry: the sender and location, the
/// description, the dignitary and location, the WarState it applies to, whether it ends the war and
/// whether it is president-only, and newspaper text for success and for failure. The constructor
/// stores every argument unchanged and fixes the type to Diplomacy, so the two flags depend
/// entirely on the loader's exact Yes match.
/// </summary>
public class DiplomacyTaskContent : BaseTaskContent 
{
	#region Getters and Setters
	public string senderName { get; private set; }
	public string senderLocation { get; private set; }
	public string description { get; private set; }
	public string dignitaryName { get; private set; }
	public string dignitaryLocation { get; private set; }
	public WarState warState { get; private set; }
	public bool endWar { get; private set; }
	public bool presidentOnly { get; private set; }
	public NewspaperContent successPaper { get; protected set; }
	public NewspaperContent failPaper { get; protected set; }
	#endregion

	public DiplomacyTaskContent(string id, string senderName, string senderLocation, string description, string dignitaryName, string dignitaryLocation, 
		WarState warState, bool endWar, bool presidentOnly, NewspaperContent successPaper, NewspaperContent failPaper) 
	{
		this.id = id;
		this.senderName = senderName;
		this.senderLocation = senderLocation;
		this.description = description;
		this.dignitaryName = dignitaryName;
		this.dignitaryLocation = dignitaryLocation;
		this.warState = warState;
		this.endWar = endWar;
		this.presidentOnly =  presidentOnly;
		this.successPaper = successPaper;
		this.failPaper = failPaper;

		type = TaskType.Diplomacy;
}
}
