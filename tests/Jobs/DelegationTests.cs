/*
 * Plays delegation at the city buildings by clicking scene paths, then reads results from the text
 * Look returns, where each entry is a scene path followed by its text or a [button] tag, and from
 * GameSession counters. Each test gets into the first year, queues a task with the console, enters
 * a building and presses the delegate, deploy or stay-out controls. Engine.Run advances game time
 * so results settle before they are read. Enter and Leave assert that the delegation view opens
 * and closes, so building visits are bracketed by them. The constants are path prefixes for the
 * desk, the flight cutscene, the HUD task queue and the deploy panel.
 */
using UnityEngine;
using Xunit;

public class DelegationTests : SceneTest
{
	private const string Desk = "MidCanvas/DelegationView/";
	private const string Flight = "MidCanvas/DiplomacyCutsceneView/";
	private const string Queue = "MidCanvas/HudView/_sidebarMount/_sidebarPrefab/_taskQueueControl/";
	/// <summary>
	/// Forces is built on Desk, so moving the deploy control under the desk view changes both.
	/// </summary>
	private const string Forces = Desk + "_military/paperMount/MilitaryDeployControl/_military/";

	// Job 8: a bill to its own department, then a diplomacy flown from the airport: the cutscene runs to its end,
	// time jumps by the flight, the mail that came meanwhile arrives.
	[Fact]
	public void DelegateAtDepartments()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("queuetask BillKids02");
		Enter("education");
		// Before delegating, the desk shows neither a newspaper nor a completion panel.
		Assert.DoesNotContain(Desk + "_newspaper", Look());
		Assert.DoesNotContain(Desk + "_delegationComplete", Look());
		float approval = session.approvalRating;
		Click(Desk + "_content/buttonDelegate");
		Engine.Run(2f);
		string look = Look();
		Assert.Contains(Desk + "_delegationComplete/header: \"Successful Delegation!\"", look);
		Assert.Contains(Desk + "_delegationComplete/result: \"Education was the right place for this law.\"", look);
		// A correct bill adds 2 approval, so 50 becomes 52, and counts one correct law.
		Assert.Equal(approval + 2, session.approvalRating);
		Assert.Equal(1, session.lawsDelegatedCorrectly);
		Click(Desk + "_delegationComplete/buttonLeave");
		Engine.Run(2f);
		// Leaving the completion panel clears the current task.
		Assert.Null(session.currentTaskId);
		Leave();

		Input("queuetask Diplomacy03");
		Enter("airport");
		Assert.Contains(Desk + "_content/greetings: \"Your plane to Corvan is ready.\"", Look());
		// These snapshots are taken before delegating, so the flight's effects are measured as
		// differences from them.
		float time = Game.instance.turnTimer.time;
		int mail = session.mailboxQueue.Count;
		approval = session.approvalRating;
		Click(Desk + "_content/buttonDelegate");
		Engine.Run(2f);
		look = Look();
		Assert.Contains(Flight + "_newspaper/header: \"TALKS IN CORVAN GO WELL\"", look);
		Assert.Contains(Flight + "_newspaper/subheader: \"RITA COLE WELCOMES THE AGREEMENT.\"", look);
		Click(Flight + "_newspaper/buttonContinue");
		// Five seconds let the rest of the cutscene play out after the newspaper closes.
		Engine.Run(5f);

		Assert.False(View<DiplomacyCutsceneView>().gameObject.activeSelf);
		Assert.Contains(Desk + "_content/greetings: \"Welcome back. Anywhere else to go?\"", Look());
		// The third argument compares the float times to 3 decimal places.
		Assert.Equal(time + 20f, Game.instance.turnTimer.time, 3);
		Assert.True(session.mailboxQueue.Count > mail);
		// A flown diplomacy adds 4 approval, against 2 for a correct bill.
		Assert.Equal(approval + 4, session.approvalRating);
		Assert.Equal(1, session.diplomaciesAsPresident);
		Assert.Equal(BaseTaskState.State.Complete, session.GetTask("Diplomacy03").state);
	}

	// A bill at the wrong department fails with the right one named; departments turn away what isn't theirs.
	[Fact]
	public void WrongDepartmentAndWrongTasks()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		// BillDefense01 is queued first, so it is the task delegated at health, and Diplomacy03
		// waits behind it.
		Input("queuetask BillDefense01");
		Input("queuetask Diplomacy03");
		Enter("health");
		float approval = session.approvalRating;
		Click(Desk + "_content/buttonDelegate");
		Engine.Run(2f);
		string look = Look();
		Assert.Contains(Desk + "_delegationComplete/header: \"Unsuccessful Delegation!\"", look);
		Assert.Contains(Desk + "_delegationComplete/result: \"Health was the wrong place. It belonged at Defense.\"", look);
		// A wrong bill costs 3 approval, so 52 drops to 49.
		Assert.Equal(approval - 3, session.approvalRating);
		Assert.Equal(1, session.lawsDelegatedIncorrectly);
		Click(Desk + "_delegationComplete/buttonLeave");
		Engine.Run(2f);

		// the diplomacy swapped in from the queue is not taken at a bill department
		Click(Queue + "QueuedTaskControl/_button");
		Engine.Run(2f);
		look = Look();
		Assert.Contains(Desk + "_content/greetings: \"Sorry, we only handle laws here.\"", look);
		// Without a task it accepts, the desk offers no delegate button.
		Assert.DoesNotContain(Desk + "_content/buttonDelegate [button]", look);
		Leave();

		Enter("state");
		Assert.Contains(Desk + "_content/greetings: \"You chose to go yourself. Please use the airport.\"", Look());
		Leave();
		// Swapping the queued diplomacy for a bill checks that the airport refuses bills.
		Input("unqueuetask Diplomacy03");
		Input("queuetask BillDefense02");
		Enter("airport");
		Assert.Contains(Desk + "_content/greetings: \"Sorry, we only fly the president to meetings.\"", Look());
		Assert.DoesNotContain(Desk + "_content/buttonDelegate [button]", Look());
	}

	// A letter stamped for the Secretary can't be flown; the Secretary fails where only the president will do
	// and succeeds where the letter allows it.
	[Fact]
	public void DiplomacyBySecretaryOfState()
	{
		StartNewGame();
		DismissAide();
		// Both diplomacies are added before the first year begins, so the White House desk has two
		// letters to stamp.
		Input("addtask Diplomacy01");
		Input("addtask Diplomacy02");
		IntoFirstYear(false);
		GameSession session = Game.instance.session;
		StampForSecretary();
		Assert.Equal("Diplomacy01", session.currentTaskId);
		Assert.Equal(new[] { "Diplomacy02" }, session.playerTasks);

		Enter("airport");
		Assert.Contains(Desk + "_content/greetings: \"This letter is for the Secretary of State, not for a flight.\"", Look());
		Assert.DoesNotContain(Desk + "_content/buttonDelegate [button]", Look());
		Leave();
		Enter("state");
		float approval = session.approvalRating;
		Click(Desk + "_content/buttonDelegate");
		// The result appears in the desk's own newspaper, not the flight cutscene's, since nobody
		// flies.
		Engine.Run(3f);
		string look = Look();
		Assert.Contains(Desk + "_newspaper/headline: \"TALKS IN ARLEN STALL\"", look);
		Assert.Contains(Desk + "_newspaper/subheader: \"ARLEN WANTED A MORE SENIOR VISITOR.\"", look);
		// Sending the Secretary where the president was wanted costs 4 approval and counts one
		// incorrect diplomacy.
		Assert.Equal(approval - 4, session.approvalRating);
		Assert.Equal(1, session.incorrectDiplomacies);
		Click(Desk + "_newspaper/buttonContinue");
		Engine.Run(3f);
		Leave();

		// Once the first letter is settled, the second becomes current without being queued.
		Assert.Equal("Diplomacy02", session.currentTaskId);
		Enter("state");
		approval = session.approvalRating;
		Click(Desk + "_content/buttonDelegate");
		Engine.Run(3f);
		look = Look();
		Assert.Contains(Desk + "_newspaper/headline: \"TALKS IN BREVIA GO WELL\"", look);
		Assert.Contains(Desk + "_newspaper/subheader: \"TOMAS LIND WELCOMES THE AGREEMENT.\"", look);
		// An allowed Secretary visit adds 3, one less than a flown diplomacy.
		Assert.Equal(approval + 3, session.approvalRating);
		Assert.Equal(1, session.correctDiplomacies);
	}

	// In a war, a flown end-war diplomacy moves the war meter, and the peace treaty follows once the clock runs again.
	[Fact]
	public void WarDiplomacyFlightBringsPeace()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("startwar true");
		Input("queuetask Diplomacy12");
		Enter("airport");
		Click(Desk + "_content/buttonDelegate");
		Engine.Run(2f);
		Click(Flight + "_newspaper/buttonContinue");
		Engine.Run(5f);
		// The flight sets end-war progress to 25 while the war state is still War.
		Assert.Equal(25, session.endWarProgress);
		Assert.Equal(WarState.War, session.warState);

		Leave();
		// The treaty message shows once the view closes, and both the aide's bubble and its panel
		// must be dismissed before the state reads Peace.
		Assert.Contains("has signed a peace treaty. The war is over.\"", Look());
		Click("MidCanvas/AideView/_speechBubble/_dismissButton");
		Click("MidCanvas/AideView/_buttonClose");
		Engine.Run(1f);
		Assert.Equal(WarState.Peace, session.warState);
		// The war ended in turn 1, the first year.
		Assert.Equal(1, session.warEndTurn);
	}

	// Defense: the right force, a wrong force and staying out, each with its newspaper, war meter and approval.
	[Fact]
	public void MilitaryForcesAtDefense()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("startwar true");
		Input("queuetask Military01");
		Enter("defense");
		// During a war, the defense desk offers staying out as well as deploying.
		Assert.Contains(Desk + "_content/buttonDontGetInvolved [button]", Look());

		float approval = session.approvalRating;
		Deploy("toggleNavy");
		string look = Look();
		Assert.Contains(Desk + "_newspaper/headline: \"SITUATION UNDER CONTROL\"", look);
		Assert.Contains(Desk + "_newspaper/subheader: \"THE NAVY HANDLED THE CRISIS WELL.\"", look);
		// The right force adds 4 approval and puts end-war progress at 25.
		Assert.Equal(approval + 4, session.approvalRating);
		Assert.Equal(25, session.endWarProgress);
		Click(Desk + "_newspaper/buttonContinue");
		Engine.Run(3f);

		Input("queuetask Military02");
		// Queuing while the desk is open brings the next task to it after a second, without
		// entering again.
		Engine.Run(1f);
		Assert.Contains(Desk + "_content/greetings: \"What are your orders on this one?\"", Look());
		Deploy("toggleNavy");
		Assert.Contains(Desk + "_newspaper/subheader: \"THE NAVY WAS SENT; THE ARMY WAS NEEDED.\"", Look());
		// The wrong force takes the 4 back, so approval ends where it began, and progress drops
		// from 25 to 15.
		Assert.Equal(approval + 4 - 4, session.approvalRating);
		Assert.Equal(15, session.endWarProgress);
		Click(Desk + "_newspaper/buttonContinue");
		Engine.Run(3f);

		Input("queuetask Military03");
		Engine.Run(1f);
		Click(Desk + "_content/buttonDontGetInvolved");
		Engine.Run(3f);
		look = Look();
		Assert.Contains(Desk + "_newspaper/headline: \"NATION STAYS OUT\"", look);
		Assert.Contains(Desk + "_newspaper/subheader: \"THE DISPUTE SETTLES DOWN ON ITS OWN.\"", look);
		Assert.Equal(2, session.correctMilitaryActions);
		Assert.Equal(1, session.incorrectMilitaryActions);
		// Staying out counts as the second correct action and lifts progress from 15 to 40.
		Assert.Equal(40, session.endWarProgress);
	}

	#region Steps

	/// <summary>
	/// Clicks a building's pointer listeners by its scene name, such as education or airport, waits
	/// three seconds and fails if the delegation view did not open.
	/// </summary>
	private static void Enter(string building)
	{
		Click("BackCanvas/GameplayView/_buildings/" + building + "/_pointerListeners");
		Engine.Run(3f);
		Assert.True(View<DelegationView>().gameObject.activeSelf);
	}

	private static void Leave()
	{
		// The assert after this click fails if the view stays open, so a test cannot leave a
		// building it never entered.
		Click(Desk + "_content/buttonLeave");
		Engine.Run(3f);
		Assert.False(View<DelegationView>().gameObject.activeSelf);
	}

	// At the White House, stamps the two letters on the desk for the Secretary of State.
	private static void StampForSecretary()
	{
		// The same stamp is clicked twice, once per letter, with time after each click for the
		// desk to move on.
		Click("BackCanvas/GameplayView/_buildings/whiteHouse/_pointerListeners");
		Engine.Run(3f);
		Click("MidCanvas/WhiteHouseView/_diplomacyStamp/_secretaryOfState");
		Engine.Run(3f);
		Click("MidCanvas/WhiteHouseView/_diplomacyStamp/_secretaryOfState");
		Engine.Run(3f);
		Click("MidCanvas/WhiteHouseView/_buttonLeave");
		Engine.Run(3f);
	}

	/// <summary>
	/// Opens the deploy panel, toggles one force by its toggle's name and assigns it; only the
	/// final step waits, three seconds, for the result newspaper.
	/// </summary>
	private static void Deploy(string force)
	{
		Click(Desk + "_content/buttonDeployTroops");
		Click(Forces + force);
		Click(Forces + "buttonAssign");
		Engine.Run(3f);
	}

	#endregion
}
