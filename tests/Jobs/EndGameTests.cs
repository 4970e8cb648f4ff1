/*
 * Checks the end of a term: the farewell address, the impact points counted on the end screen, the
 * certificate, printing and replay. The constructor passes server: true so that ServerUser can
 * read the stored user records, and tests without a sign-in press the login view's no-thanks
 * button first. Four parts, for approval, agenda, agenda bonus and war, add up to the impact
 * total. CountPoints must run before any points are read.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndGameTests : SceneTest
{
	private const string End = "MidCanvas/EndScreenView/";
	private const string Certificate = "MidCanvas/CertificateView/_certificate/";

	public EndGameTests() : base(server: true)
	{
	}

	// Signed in, the perfect game by the console: farewell, points, certificate, print, replay; the server has the game.
	[Fact]
	public void EndOfGame()
	{
		Assert.Contains("Login success!", Input("login alice secret"));
		Input("clearsave");
		// Completed games are counted before play, so only the entry this game adds is compared,
		// whatever earlier runs stored.
		int completed = ServerUser("alice")["completedGames"].Count;
		StartNewGame();
		Assert.Contains("Ending game...", Input("endgame true"));
		Assert.Contains(End + "_speechBubble/_content: \"" + Farewell("Addresses_FarewellWarGoodAgendaGood") + "\"", Look());

		CountPoints();
		string look = Look();
		Assert.Contains(End + "_publicApproval/textPoints: \"2500\"", look);
		Assert.Contains(End + "_agendaProgress/textPoints: \"500\"", look);
		Assert.Contains(End + "_agendaSupport/textPoints: \"500\"", look);
		Assert.Contains(End + "_warResolutionBonus/textPoints: \"1000\"", look);
		Assert.Contains(End + "_textImpactPoints: \"4500\"", look);
		// At 100% approval, 25 points per percent give 2500, and 2500 + 500 + 500 + 1000 make the
		// 4500 total.
		Assert.Contains("_sidebarPrefab/_approval/text: \"100%\"", look);
		// Skip drops the games stored before this one, leaving exactly this game's 4500.
		Assert.Equal(new int[] { 4500 }, ServerUser("alice")["completedGames"].AsArray.Select(x => x.AsInt).ToArray().Skip(completed));
		Assert.False(SaveManager.instance.hasSave);

		Click(End + "_buttonCertificate");
		Assert.Contains("FrontCanvas/GenericMessageView/_header: \"Your Certificate\"", Look());
		Click("FrontCanvas/GenericMessageView/_okayButton");
		look = Look();
		Assert.Contains(Certificate + "_textImpactPoints: \"4500\"", look);
		Assert.Contains(Certificate + "_textPlaytime: \"1H 33M\"", look);
		Assert.Contains(Certificate + "_textIssue: \"DEFICIT\"", look);
		Assert.Contains(Certificate + "_textAgendaOutcome: \"ACHIEVED\"", look);
		Assert.Contains(Certificate + "_textLinesVetoed: \"3\"", look);
		Assert.Contains(Certificate + "_textMilitaryActionsIncorrect: \"9\"", look);
		Assert.Contains(Certificate + "_textWarOutcome: \"Resolved\"", look);
		Assert.Contains(Certificate + "_textDifficulty: \"Normal\"", look);

		// CertificateView.Show hides the print button (the mobile build); its action is pressed as the button would.
		View<CertificateView>().transform.Find("_buttonPrint").GetComponent<Button>().onClick.Invoke();
		Engine.Run(1f);
		// The print action shows up in the recorded page calls as an entry starting with
		// printImage PNG.
		Assert.Contains(Page.calls, x => x.StartsWith("printImage PNG "));

		Click("MidCanvas/CertificateView/_buttonFullscreenBack");
		Assert.False(View<CertificateView>().gameObject.activeSelf);
		Click(End + "_buttonReplay");
		Engine.Run(2f);
		// Replay removes the end screen view entirely, so View returns null rather than an
		// inactive object.
		Assert.Null(View<EndScreenView>());
		Assert.Contains("MidCanvas/TitleMenuView/_buttonNewGame [button]", Look());
	}

	// The farewell turn follows the last year: the aide says so long by the approval threshold, the Capitol ends the game.
	[Theory]
	[InlineData(45, "Aide_SoLong")]
	[InlineData(35, "Aide_SoLongBad")]
	public void FarewellAtTheCapitol(int approval, string soLong)
	{
		Click("MidCanvas/LoginView/_mobileLogin/state1/buttonNoThanks");
		StartNewGame();
		DismissAide();
		Click("BackCanvas/GameplayView/_buildings/capitol/_pointerListeners");
		Engine.Run(3f);
		// Energy is chosen as the agenda at the Capitol before the first intermission.
		Click("MidCanvas/AgendaSelectionView/_agendaMount/Energy/_pointerListeners");
		Click("MidCanvas/AgendaSelectionView/_buttonConfirm");
		ContinueIntermission();
		// Years 1 to 3 end at 60% approval and year 4 at the value under test, so the aide's line
		// depends only on that value: 45 gives Aide_SoLong and 35 gives Aide_SoLongBad.
		for(int year = 1; year <= 4; year++)
		{
			Engine.Run(2f);
			DismissAide();
			Input(year == 4 ? "setapproval " + approval : "setapproval 60");
			Input("endturn");
			Engine.Run(2f);
			ContinueIntermission();
		}

		Engine.Run(2f);
		// After four years, the current turn is the one whose congress type is Farewell.
		Assert.Equal(Settings.Turn.CongressType.Farewell, SettingsManager.instance.settings.turns[Game.instance.session.currentTurn].congressType);
		Assert.Contains("MidCanvas/AideView/_speechBubble/_content: \"" + Game.instance.GetString(soLong) + "\"", Look());
		DismissAide();
		Click("BackCanvas/GameplayView/_buildings/capitol/_pointerListeners");
		Engine.Run(3f);
		Assert.Contains(End + "_speechBubble/_content: \"" + Farewell("Addresses_FarewellWarBadAgendaBad") + "\"", Look());

		// approval decays a little before the year ends; the points round it up again
		CountPoints();
		// 45 gives 1125 and 35 gives 875.
		Assert.Contains(End + "_textImpactPoints: \"" + approval * 25 + "\"", Look());
	}

	// Points by approval (rounded up), agenda, the agenda bonus at full support and the war bonus by the war's end turn.
	[Theory]
	[InlineData(60.2f, 99f, 4, 1525, 495, 0, 500, "Addresses_FarewellWarOkAgendaBad", "WAR RESOLVED SLOWLY")]
	[InlineData(0f, 100f, -1, 0, 500, 500, 0, "Addresses_FarewellWarBadAgendaGood", "WAR NOT RESOLVED")]
	[InlineData(20f, 0f, 3, 500, 0, 0, 1000, "Addresses_FarewellWarGoodAgendaBad", "WAR RESOLVED QUICKLY")]
	public void PointsAndFarewell(float approval, float agenda, int warEndTurn, int approvalPoints, int agendaPoints, int bonusPoints, int warPoints, string farewell, string warLabel)
	{
		Click("MidCanvas/LoginView/_mobileLogin/state1/buttonNoThanks");
		StartNewGame();
		GameSession session = Game.instance.session;
		session.SetApproval(approval, false);
		session.SetAgenda(agenda, false);
		session.warEndTurn = warEndTurn;
		Input("endgame");
		Assert.Contains(End + "_speechBubble/_content: \"" + Farewell(farewell) + "\"", Look());

		CountPoints();
		string look = Look();
		// Traced through the rows: 60.2% rounds up to 61, and 61 × 25 = 1525. Agenda earns 5 per
		// point, so 99 gives 495, and the 500 bonus comes only at 100. A war ended in turn 3 earns
		// 1000, in turn 4 earns 500, and -1 earns nothing.
		int total = approvalPoints + agendaPoints + bonusPoints + warPoints;
		Assert.Equal(total, session.impactPoints);
		Assert.Contains(End + "_publicApproval/textPoints: \"" + approvalPoints + "\"", look);
		Assert.Contains(End + "_agendaProgress/textPoints: \"" + agendaPoints + "\"", look);
		Assert.Contains(End + "_agendaSupport/textPoints: \"" + bonusPoints + "\"", look);
		Assert.Contains(End + "_warResolutionBonus/textPoints: \"" + warPoints + "\"", look);
		Assert.Contains(End + "_warResolutionBonus/textLabel: \"" + warLabel + "\"", look);
		Assert.Contains(End + "_textImpactPoints: \"" + total + "\"", look);
	}

	#region Steps

	// Dismisses the farewell speech and lets the points count up.
	private static void CountPoints()
	{
		Click(End + "_speechBubble/_dismissButton");
		// Twelve seconds cover the count-up; the replay button appearing marks it as finished.
		Engine.Run(12f);
		Assert.Contains(End + "_buttonReplay [button]", Look());
	}

	/// <summary>
	/// Returns the game's string for an address key, so asserts compare against what the end screen
	/// displays.
	/// </summary>
	private static string Farewell(string key)
	{
		return Game.instance.GetString(key);
	}

	#endregion
}
