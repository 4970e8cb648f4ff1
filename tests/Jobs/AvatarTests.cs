/*
 * Walks the new-game path from the title menu through the avatar choice to the first turn, and
 * checks the gender and the other characters' avatars that follow from the pick. Avatar indices
 * split into two ranges, 0 to 5 female and 6 to 11 male. The speaker's and vice president's
 * avatars are expected never to repeat the player's. The console's setavatar command is held to
 * the same rule.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class AvatarTests : SceneTest
{
	[Fact]
	public void ChooseAnAvatarAndBegin()
	{
		ToAvatarSelection();
		Click("MidCanvas/AvatarSelectionView/Avatar7/_toggle");
		Click("MidCanvas/AvatarSelectionView/_buttonConfirm");
		Engine.Run(5f);

		GameSession session = Game.instance.session;
		Assert.Equal(AvatarType.Avatar7, session.avatar);
		Assert.Equal(GenderType.Male, session.gender);
		// With Avatar7 chosen, the House speaker is expected from below Avatar6 and the vice
		// president from Avatar6 up, never the player's own.
		Assert.True(session.houseSpeakerAvatar < AvatarType.Avatar6);
		Assert.True(session.vpAvatar >= AvatarType.Avatar6 && session.vpAvatar != AvatarType.Avatar7);

		Assert.Contains("IntermissionView/_content: \"Good evening. Today a new president takes the oath.\"", Look());
		// The first Continue is clicked by hand to reach the second intermission line;
		// ContinueIntermission then ends the intermission.
		Click("MidCanvas/IntermissionView/_buttonContinue");
		Assert.Contains("IntermissionView/_content: \"Crowds fill the streets to watch, Ted.\"", Look());
		ContinueIntermission();

		// The first turn is numbered 0 and is already running when the aide greets the player.
		Assert.Equal(0, session.currentTurn);
		Assert.True(Game.instance.isTurnActive);
		Assert.Contains("AideView/_speechBubble/_content: \"Welcome, Mister President. I am your aide.\"", Look());
	}

	[Fact]
	public void AvatarGenderAndConfirmRules()
	{
		ToAvatarSelection();
		// With no avatar chosen, Click reports false: the confirm button takes no click.
		Assert.False(EventSystem.Click("MidCanvas/AvatarSelectionView/_buttonConfirm"));

		// avatars 0-5 are female, 6-11 male
		Click("MidCanvas/AvatarSelectionView/Avatar5/_toggle");
		Click("MidCanvas/AvatarSelectionView/_buttonConfirm");
		Engine.Run(5f);
		ContinueIntermission();
		GameSession session = Game.instance.session;
		Assert.Equal(GenderType.Female, session.gender);
		Assert.NotEqual(AvatarType.Avatar5, session.houseSpeakerAvatar);
		Assert.Contains("\"Welcome, Madam President. I am your aide.\"", Look());

		// the console's setavatar follows the same rule
		Assert.Contains("Set avatar to Avatar6", Input("setavatar 6"));
		// setavatar 6 made the player male, and 5 makes the player female again; the speaker still
		// stays off the player's avatar.
		Assert.Equal(GenderType.Male, session.gender);
		Assert.Contains("Set avatar to Avatar5", Input("setavatar 5"));
		Assert.Equal(GenderType.Female, session.gender);
		Assert.NotEqual(AvatarType.Avatar5, session.houseSpeakerAvatar);
	}

	/// <summary>
	/// Title menu, the new-game notice, three seconds of transition, then the selection view must
	/// be open.
	/// </summary>
	private static void ToAvatarSelection()
	{
		Click("MidCanvas/TitleMenuView/_buttonNewGame");
		Click("FrontCanvas/GenericMessageView/_okayButton");
		Engine.Run(3f);
		Assert.True(View<AvatarSelectionView>().gameObject.activeSelf);
	}
}
