using UnityEngine;
using Xunit;

public class DifficultyTests : SceneTest
{
	[Fact]
	public void FastGameFromTheTitleMenu()
	{
		Click("MidCanvas/TitleMenuView/_buttonNewGame");
		Assert.Contains("FrontCanvas/GenericMessageView/_yesButton/Text: \"FAST\"", Look());
		Click("FrontCanvas/GenericMessageView/_yesButton");
		Engine.Run(3f);
		Click("MidCanvas/AvatarSelectionView/Avatar7/_toggle");
		Click("MidCanvas/AvatarSelectionView/_buttonConfirm");
		Engine.Run(5f);
		ContinueIntermission();

		Assert.Equal(GameDifficultyType.Fast, Game.instance.session.difficulty);
		NextTurn();
		Assert.Equal(90f, Game.instance.turnTimer.duration);
		Assert.Equal(400f, SettingsManager.instance.settings.generalSettings.playerSpeed);
	}

	[Fact]
	public void ConsoleSetsTheSettingsInUse()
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
