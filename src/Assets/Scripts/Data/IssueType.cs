/// <summary>
/// Five issue kinds, numbered 0 to 4 in the listed order.
/// </summary>
public enum IssueType
{
	Deficit,
	Education,
	Energy,
	Health,
	Security
}
