/// <summary>
/// Pairs a headline with a subheader; tasks keep one pair for success and one for failure.
/// </summary>
public class NewspaperContent {
	#region Getters and Setters
	public string headline { get; protected set; }
	public string subheader { get; protected set; }
	#endregion

	public NewspaperContent(string headline, string subheader) {
		this.headline = headline;
		this.subheader = subheader;
	}
}
