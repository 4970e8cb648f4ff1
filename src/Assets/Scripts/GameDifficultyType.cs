/// <summary>
/// The two difficulty choices a game can be played at.
/// </summary>
public enum GameDifficultyType
{
	Normal,
	Fast
}
