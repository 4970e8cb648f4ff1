/// <summary>
/// Holds one issue's name, description and speech text, keyed by its IssueType; GetIssue finds
/// entries by that type.
/// </summary>
public class IssueContent
{
	public IssueType type { get; private set; }
	public string name { get; private set; }
	public string description { get; private set; }
	public string speech { get; private set; }

	public IssueContent(IssueType type, string name, string description, string speech)
	{
		this.type = type;
		this.name = name;
		this.description = description;
		this.speech = speech;
	}
}
