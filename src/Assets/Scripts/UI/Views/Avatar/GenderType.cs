/// <summary>
/// Two gender values; Female is 0, so it is the default.
/// </summary>
public enum GenderType
{
	Female,
	Male
}
