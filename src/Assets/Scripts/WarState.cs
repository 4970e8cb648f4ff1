/// <summary>
/// Names two states, Peace and War; Peace is the default value (zero).
/// </summary>
public enum WarState
{
	Peace,
	War
}
