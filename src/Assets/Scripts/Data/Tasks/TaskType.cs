/// <summary>
/// Task kinds; the White House desk shows any non-Bill mail as diplomacy.
/// </summary>
public enum TaskType
{
	Bill,
	Diplomacy,
	Military
}
