/*
 * Switches difficulty with the console and checks what the SettingsManager singleton then holds:
 * player speed 300 for Normal and 400 for Fast, plus a 90-second turn under Fast once the next
 * turn has begun.
 */
using UnityEngine;
using Xunit;

public class DifficultyTests : SceneTest
{
	[Fact]
	public void DifficultySetsTheSettingsInUse()
	{
		StartNewGame();
		Assert.Equal(GameDifficultyType.Normal, Game.instance.session.difficulty);
		Assert.Equal(300f, SettingsManager.instance.settings.generalSettings.playerSpeed);

		Assert.Contains("Difficulty set to Fast", Input("setdifficult Fast"));
		Assert.Equal(400f, SettingsManager.instance.settings.generalSettings.playerSpeed);
		NextTurn();
		Assert.Equal(90f, Game.instance.turnTimer.duration);

		Assert.Contains("Difficulty set to Normal", Input("setdifficult Normal"));
		Assert.Equal(300f, SettingsManager.instance.settings.generalSettings.playerSpeed);
	}

	private static void NextTurn()
	{
		Input("endturn");
		ContinueIntermission();
	}
}
