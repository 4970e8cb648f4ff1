/// <summary>
/// Ten departments and buildings the UI tells apart, one per value.
/// </summary>
public enum DepartmentType
{
	Defense,
	Health,
	Treasury,
	Education,
	Energy,
	Security,
	WhiteHouse,
	Capitol,
	State,
	Airport
}
