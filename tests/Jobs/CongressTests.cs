/*
 * Plays the Capitol's two parts: choosing the agenda issue at the inauguration, and the speech to
 * Congress, where each answer moves agenda support. Answer works out which on-screen option is
 * right by matching the shown texts against the session's speeches, whose content comes from
 * ContentManager. The tests therefore do not depend on option order. TextIn pulls one quoted text
 * out of the Look output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class CongressTests : SceneTest
{
	private const string Speech = "MidCanvas/SpeechView/";

	[Fact]
	public void AgendaChosenAtInauguration()
	{
		StartNewGame();
		DismissAide();
		Click("BackCanvas/GameplayView/_buildings/capitol/_pointerListeners");
		Engine.Run(3f);
		Assert.True(View<AgendaSelectionView>().gameObject.activeSelf);
		// The confirm button is not offered until an issue is picked.
		Assert.DoesNotContain("MidCanvas/AgendaSelectionView/_buttonConfirm [button]", Look());

		// Only one issue can be chosen: picking Energy after Education turns Education off and
		// shows Energy's name.
		Click("MidCanvas/AgendaSelectionView/_agendaMount/Education/_pointerListeners");
		Click("MidCanvas/AgendaSelectionView/_agendaMount/Energy/_pointerListeners");
		string look = Look();
		Assert.Contains("_agendaMount/Energy/_toggle [toggle on]", look);
		Assert.Contains("_agendaMount/Education/_toggle [toggle off]", look);
		Assert.Contains("MidCanvas/AgendaSelectionView/_issueName: \"Energy\"", look);

		Click("MidCanvas/AgendaSelectionView/_buttonConfirm");
		Assert.Equal(IssueType.Energy, Game.instance.session.issue);
		Assert.False(View<AgendaSelectionView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/IntermissionView/_content: \"The new president chose Energy as the focus.\"", Look());
		ContinueIntermission();
		Assert.Contains("_sidebarPrefab/_issueText: \"Energy\"", Look());
	}

	[Fact]
	public void AgendaSpeechToItsEnd()
	{
		IntoFirstYear();
		// Up to 40 seconds of play, one second at a time, until the aide's invitation to Congress
		// shows.
		for(int i = 0; i < 40 && !Look().Contains("Congress invites you"); i++)
		{
			Engine.Run(1f);
		}
		DismissAide();
		EnterCapitol();

		// Support after each answer, with the second one wrong: 0+15=15, 15-10=5, 5+15=20,
		// 20+15=35.
		float[] expected = { 15f, 5f, 20f, 35f };
		for(int i = 0; i < expected.Length; i++)
		{
			Answer(i != 1);
			Assert.Equal(expected[i], Game.instance.session.agendaSupport);
		}

		Assert.Contains(Speech + "_option1/content: \"Thank you. Congress will consider my words.\"", Look());
		Click(Speech + "_buttonSpeechContinue");
		Engine.Run(3f);
		Assert.False(View<SpeechView>().gameObject.activeSelf);
		Assert.True(View<GameplayView>().gameObject.activeSelf);
		// After the speech the Capitol can no longer be entered.
		Assert.False(ViewManager.instance.GetView<GameplayView>().GetBuilding(DepartmentType.Capitol).isAvailable);
	}

	// Invited by the console; full support ends the speech early, and a wrong answer never takes support below zero.
	[Fact]
	public void SpeechEndsEarlyAtFullSupport()
	{
		IntoFirstYear();
		Assert.Contains("Invited!", Input("invitetocongress"));
		DismissAide();
		EnterCapitol();

		// 0-10 stays at 0; from 90, a right answer gives 100 rather than 105.
		Answer(false);
		Assert.Equal(0f, Game.instance.session.agendaSupport);
		Input("setagenda 90");
		Answer(true);
		Assert.Equal(100f, Game.instance.session.agendaSupport);
		Assert.Contains(Speech + "_option1/content: \"Thank you. Congress will consider my words.\"", Look());
	}

	#region Steps

	// Into the Capitol; the congress cutscene runs to its end, then the speech opens.
	private static void EnterCapitol()
	{
		Click("BackCanvas/GameplayView/_buildings/capitol/_pointerListeners");
		Engine.Run(8f);
		Assert.False(View<CongressCutsceneView>().gameObject.activeSelf);
		// The opening line is expected to name Education as the focus issue; Continue then moves
		// to the first question.
		Assert.Contains(Speech + "_option1/content: \"Members of Congress, I am here to speak about Education.\"", Look());
		Click(Speech + "_buttonSpeechContinue");
	}

	// Picks the option whose speech is (or is not) the correct answer.
	private static void Answer(bool correct)
	{
		string look = Look();
		string[] options = { TextIn(look, Speech + "_option1/content"), TextIn(look, Speech + "_option2/content") };
		SpeechContent[] speeches = Game.instance.session.speeches.Select(x => ContentManager.instance.GetSpeech(x.id)).ToArray();
		SpeechContent.Answer wanted = correct ? SpeechContent.Answer.Correct : SpeechContent.Answer.Wrong;
		// Option 1 is taken when its text matches a speech with the wanted answer, otherwise
		// option 2; the assert below fails if option 2 does not match either.
		int option = speeches.Any(x => x.content == options[0] && x.answer == wanted) ? 1 : 2;
		Assert.Contains(speeches, x => x.content == options[option - 1] && x.answer == wanted);
		Click(Speech + "_option" + option + "/button");
		// Three seconds let the answer take effect before support is read.
		Engine.Run(3f);
	}

	private static string TextIn(string look, string path)
	{
		// Finds the first line that begins with the path, a colon, a space and a quote, then skips
		// those three characters after the path; First throws if no line matches. TrimEnd drops
		// the closing quote and any carriage return, and would also drop quotes that end the text
		// itself.
		string line = look.Split('\n').First(x => x.StartsWith(path + ": \""));
		return line.Substring(path.Length + 3).TrimEnd('\r', '"');
	}

	#endregion
}
