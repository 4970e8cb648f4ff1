using UnityEngine;

/// <summary>
/// Provides the settings that match the difficulty of the current session.
/// </summary>
public class SettingsManager : MonoBehaviour
{
	#region Editor

	[SerializeField]
	private Settings _normal;

	[SerializeField]
	private Settings _hard;

	#endregion

	#region Singleton Logic

	// Singleton instance.
	public static SettingsManager instance { get; private set; }

	#endregion

	#region Public properties

	// The settings for the current difficulty.
	public Settings settings
	{
		// Any difficulty other than Normal returns the hard settings. Game.instance and its
		// session must exist before this is read.
		get { return Game.instance.session.difficulty == GameDifficultyType.Normal ? _normal : _hard; }
	}

	#endregion

	#region Hooks

	private void Awake()
	{
		instance = this;
	}

	#endregion
}
