/*
 * Drives the title menu against a server through clicks. New Game shows a difficulty choice whose
 * yes button gives a Fast game; over an existing save, a Start New Game question comes first, and
 * no closes it. The splash button hides the splash and sets the animator's On flag. The eagle
 * button starts the particles. Credits scroll upward, and Back returns to the menu. Child finds a
 * named child of the title menu view.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class TitleMenuTests : SceneTest
{
	private const string TITLE = "MidCanvas/TitleMenuView/";
	private const string MESSAGE = "FrontCanvas/GenericMessageView/";

	public TitleMenuTests() : base(server: true)
	{
	}

	[Fact]
	public void TitleMenuNewGameWithDifficulty()
	{
		// Declining the mobile login is how these tests reach the title menu.
		Click("MidCanvas/LoginView/_mobileLogin/state1/buttonNoThanks");
		Click(TITLE + "_buttonNewGame");
		Assert.Contains(MESSAGE + "_header: \"Choose a Difficulty\"", Look());

		Click(MESSAGE + "_yesButton");
		Engine.Run(3f);

		Assert.Equal(GameDifficultyType.Fast, Game.instance.session.difficulty);
		Assert.False(View<TitleMenuView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/AvatarSelectionView/Avatar0/_toggle [toggle off]", Look());
	}

	[Fact]
	public void NewGameOverASaveAsksFirst()
	{
		Input("login alice secret");
		Input("clearsave");
		// A game is started under the signed-in account so that a save exists; after Restart, the
		// same sign-in is done before New Game is clicked.
		StartNewGame();
		Restart();
		Input("login alice secret");

		Click(TITLE + "_buttonNewGame");
		Assert.Contains(MESSAGE + "_header: \"Start New Game\"", Look());
		Click(MESSAGE + "_noButton");
		Assert.False(View<GenericMessageView>().gameObject.activeSelf);

		Click(TITLE + "_buttonNewGame");
		Click(MESSAGE + "_yesButton");
		// Yes on the overwrite question leads to the difficulty choice, whose okay button reads
		// NORMAL.
		Assert.Contains(MESSAGE + "_header: \"Choose a Difficulty\"", Look());
		Assert.Contains(MESSAGE + "_okayButton/Text: \"NORMAL\"", Look());
	}

	[Fact]
	public void SplashSkipsAndEaglePokes()
	{
		// EventSystem.Click is called directly so its result can be asserted: both this click and
		// the splash click must hit a clickable object.
		Assert.True(EventSystem.Click("MidCanvas/LoginView/_mobileLogin/state1/buttonNoThanks"));
		Assert.True(Child("_branevanSplash").activeSelf);
		Assert.False(Child("_animator").GetComponent<Animator>().GetBool("On"));

		Assert.True(EventSystem.Click(TITLE + "_branevanSplash/_branevanSplashButton"));
		Assert.False(Child("_branevanSplash").activeSelf);
		Assert.True(Child("_animator").GetComponent<Animator>().GetBool("On"));
		Engine.Run(1f);

		Assert.False(Child("_particles").GetComponent<ParticleSystem>().isPlaying);
		Click(TITLE + "_buttonEagle");
		Assert.True(Child("_particles").GetComponent<ParticleSystem>().isPlaying);
	}

	[Fact]
	public void CreditsScrollAndComeBack()
	{
		Click("MidCanvas/LoginView/_mobileLogin/state1/buttonNoThanks");
		Click(TITLE + "_buttonCredits");
		Assert.False(View<TitleMenuView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/CreditsView/Scroller/Content: \"EXECUTIVE COMMAND", Look());

		Transform content = View<CreditsView>().transform.Find("Scroller/Content");
		float start = content.localPosition.y;
		Engine.Run(1f);
		// A rising y means the credits content is moving up while time runs.
		Assert.True(content.localPosition.y > start);

		Click("MidCanvas/CreditsView/_buttonBack");
		Assert.False(View<CreditsView>().gameObject.activeSelf);
		Assert.Contains(TITLE + "_buttonNewGame [button]", Look());
	}

	private static GameObject Child(string name)
	{
		return View<TitleMenuView>().transform.Find(name).gameObject;
	}
}
