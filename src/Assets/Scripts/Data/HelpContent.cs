/// <summary>
/// Read-only help entry built by the loader from an id, a title and body text.
/// </summary>
public class HelpContent 
{
	public string id { get; private set; }
	public string title { get; private set; }
	public string content { get; private set; }

	public HelpContent (string id, string title, string content) 
	{
		this.id = id;
		this.title = title;
		this.content = content;
	}
}
