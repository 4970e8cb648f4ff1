/// <summary>
/// Twelve avatar choices, named by number from zero to eleven.
/// </summary>
public enum AvatarType
{
	Avatar0,
	Avatar1,
	Avatar2,
	Avatar3,
	Avatar4,
	Avatar5,
	Avatar6,
	Avatar7,
	Avatar8,
	Avatar9,
	Avatar10,
	Avatar11
}
