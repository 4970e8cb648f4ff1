/*
 * Drives the White House desk through clicks, waits and console input. It covers voting on bill
 * policies, signing or vetoing, stamping diplomacy, and what the desk offers with no mail or a
 * full queue. WaitForMail runs the engine in half-second steps until a task id is in the mailbox.
 * EnterWhiteHouse clicks the building and waits for the walk. OpenMail re-enters until a given
 * bill is on the desk, and Vote clicks one thumb per policy row. Approval is read before each
 * decision and compared after a five-second run, so each check covers just that decision.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WhiteHouseTests : SceneTest
{
	private const string Desk = "MidCanvas/WhiteHouseView/";

	[Fact]
	public void WhiteHouseMail()
	{
		IntoFirstYear();
		WaitForMail("BillKids01");
		Input("addtask BillKids02");
		Input("addtask Diplomacy02");
		GameSession session = Game.instance.session;

		EnterWhiteHouse();
		string look = Look();
		Assert.Contains(Desk + "_lawProposal/_lawPaperControl/_title: \"School Lunch Act\"", look);
		Assert.Contains(Desk + "_mailboxCount: \"2\"", look);
		// No fourth vote row, so this bill has three policies, matching the three thumbs passed to
		// Vote.
		Assert.DoesNotContain("_votes[3]", look);

		// all three approved, the third one bad: signed, but incorrectly
		float approval = session.approvalRating;
		Vote("up", "up", "up");
		Click(Desk + "_signature/_buttonSign");
		Engine.Run(5f);
		// The net change is +1: for example, a rating of 50 becomes 51, and the signed bill
		// becomes the current task shown in the HUD.
		Assert.Equal(approval + 2 + 2 - 3, session.approvalRating);
		Assert.Equal(1, session.billsSignedIncorrectly);
		Assert.Equal("BillKids01", session.currentTaskId);
		Assert.Contains("_currentTaskControl/_papers/papersMount/lawPrefab/_title: \"School Lunch Act\"", Look());

		// the bad policy vetoed
		Assert.Contains(Desk + "_lawProposal/_lawPaperControl/_title: \"Teacher Pay Act\"", Look());
		approval = session.approvalRating;
		Vote("up", "down", "up");
		Click(Desk + "_signature/_buttonVeto");
		Engine.Run(5f);
		// The net change for this veto is +2, for example 50 becomes 52, and the one vetoed bad
		// policy is counted.
		Assert.Equal(approval + 2, session.approvalRating);
		Assert.Equal(1, session.badPoliciesVetoed);

		// the diplomacy stamped for the president goes to the queue behind the current task
		Assert.Contains(Desk + "_diplomacyContent/_greetings: \"Dear Mister President,\"", Look());
		// A current task is already held here, so the stamped letter joins the queue instead of
		// becoming current; DiplomacyStamps covers the case with no current task.
		Click(Desk + "_diplomacyStamp/_president");
		Engine.Run(3f);
		Assert.Equal(DiplomacyTaskState.SelectedDelegate.President, ((DiplomacyTaskState)session.GetTask("Diplomacy02")).selectedDelegate);
		Assert.Equal(new[] { "Diplomacy02" }, session.playerTasks.ToArray());
		Assert.Contains(Desk + "_message: \"No mail on the desk.\"", Look());

		// out again: the bill tutorial once, and the revised bill back in the mailbox later
		Click(Desk + "_buttonLeave");
		Engine.Run(3f);
		Assert.True(View<GameplayView>().gameObject.activeSelf);
		Assert.Contains("_content: \"Vote on each policy of the bill. Approve good ones, veto bad ones, then sign or veto the bill.\"", Look());
		Click("MidCanvas/AideView/_speechBubble/_dismissButton");
		Assert.False(View<AideView>().gameObject.activeSelf);
		WaitForMail("BillKids02");
	}

	// Veto waits for a vote on every policy; a good and a bad policy vetoed; the revised bill comes back without them.
	[Fact]
	public void VetoThenRevisedBillSigned()
	{
		IntoFirstYear();
		Input("setissue Health");
		WaitForMail("BillKids01");
		GameSession session = Game.instance.session;
		EnterWhiteHouse();
		float approval = session.approvalRating;
		Click(Desk + "_lawProposal/_votes[0]/thumbsUp");
		// Up and then down on row 0 leaves only down chosen, because each row holds a single
		// choice.
		Click(Desk + "_lawProposal/_votes[0]/thumbsDown");
		Click(Desk + "_lawProposal/_votes[1]/thumbsUp");
		string look = Look();
		Assert.Contains(Desk + "_lawProposal/_votes[0]/thumbsUp [toggle off]", look);
		// Neither Sign nor Veto appears while row 2 still has no vote.
		Assert.DoesNotContain("_signature/_button", look);
		Click(Desk + "_lawProposal/_votes[2]/thumbsDown");
		look = Look();
		// With a down vote among the rows, only Veto is offered.
		Assert.Contains(Desk + "_signature/_buttonVeto [button]", look);
		Assert.DoesNotContain(Desk + "_signature/_buttonSign [button]", look);
		Click(Desk + "_signature/_buttonVeto");
		Engine.Run(5f);

		BillTaskState state = (BillTaskState)session.GetTask("BillKids01");
		Assert.Equal(new[] { true, false, true }, state.policies.Select(x => x.isVetoed).ToArray());
		// One vetoed policy costs 2 and the other gains 2, for a net 0, and only one of them
		// counts as a bad policy vetoed.
		Assert.Equal(approval - 2 + 2, session.approvalRating);
		Assert.Equal(1, session.badPoliciesVetoed);
		Assert.Contains(Desk + "_message: \"No mail on the desk.\"", Look());
		Click(Desk + "_buttonLeave");
		Engine.Run(3f);
		DismissAide();

		// The revised bill comes back under the same id, BillKids01.
		WaitForMail("BillKids01");
		OpenMail("School Lunch Act");
		look = Look();
		// The vetoed rows 0 and 2 lose their thumbs, while the remaining policy keeps index 1.
		Assert.DoesNotContain("_votes[0]/thumbsUp", look);
		Assert.DoesNotContain("_votes[2]/thumbsUp", look);
		Assert.True(ViewManager.instance.GetView<WhiteHouseView>().transform.Find("_lawProposal/_lawPaperControl/_revised").gameObject.activeSelf);

		// what is left is good and on the player's issue
		approval = session.approvalRating;
		Click(Desk + "_lawProposal/_votes[1]/thumbsUp");
		Click(Desk + "_signature/_buttonSign");
		Engine.Run(5f);
		// Signing the revised bill raises approval by 5, for example 50 to 55, and counts as a
		// correct signing.
		Assert.Equal(approval + 2 + 3, session.approvalRating);
		Assert.Equal(1, session.billsSignedCorrectly);
		Assert.Equal(0, session.billsSignedIncorrectly);
	}

	[Fact]
	public void VetoingEveryPolicyFailsTheBill()
	{
		IntoFirstYear();
		WaitForMail("BillKids01");
		GameSession session = Game.instance.session;
		EnterWhiteHouse();
		float approval = session.approvalRating;
		Vote("down", "down", "down");
		Click(Desk + "_signature/_buttonVeto");
		Engine.Run(5f);

		// With every policy vetoed, the bill fails outright: no unfired event brings it back, and
		// no task becomes current.
		Assert.Equal(BaseTaskState.State.Failed, session.GetTask("BillKids01").state);
		// The net change is -2: for example, 50 becomes 48.
		Assert.Equal(approval - 2 - 2 + 2, session.approvalRating);
		Assert.DoesNotContain(session.gameEvents, x => x.contentId == "BillKids01" && !x.hasFired);
		Assert.Null(session.currentTaskId);
		Assert.Contains(Desk + "_message: \"No mail on the desk.\"", Look());
	}

	// A diplomacy with no current task becomes the current task, carrying the stamp chosen.
	[Theory]
	[InlineData("_president", DiplomacyTaskState.SelectedDelegate.President)]
	[InlineData("_secretaryOfState", DiplomacyTaskState.SelectedDelegate.SecretaryOfState)]
	public void DiplomacyStamps(string stamp, DiplomacyTaskState.SelectedDelegate selected)
	{
		StartNewGame();
		DismissAide();
		// The letter is added during the inauguration, so it is in the mailbox when the first year
		// starts and no task is current.
		Input("addtask Diplomacy02");
		IntoFirstYear(false);

		EnterWhiteHouse();
		Assert.Contains(Desk + "_diplomacyContent/_description:", Look());
		Click(Desk + "_diplomacyStamp/" + stamp);
		Engine.Run(3f);

		Assert.Equal(selected, ((DiplomacyTaskState)Game.instance.session.GetTask("Diplomacy02")).selectedDelegate);
		Assert.Equal("Diplomacy02", Game.instance.session.currentTaskId);
		Assert.Empty(Game.instance.session.playerTasks);
	}

	// Nothing to read, then a queue that fills up: the mail waits and only the way out is offered.
	[Fact]
	public void EmptyMailboxAndFullQueue()
	{
		IntoFirstYear();
		EnterWhiteHouse();
		string look = Look();
		Assert.Contains(Desk + "_message: \"No mail on the desk.\"", look);
		Assert.Contains(Desk + "_buttonLeave [button]", look);
		// With nothing to read, neither a law proposal nor a diplomacy stamp is shown, only the
		// Leave button.
		Assert.DoesNotContain(Desk + "_lawProposal", look);
		Assert.DoesNotContain(Desk + "_diplomacyStamp", look);
		Click(Desk + "_buttonLeave");
		Engine.Run(3f);

		// Two bills are queued by console and a third is added to the mailbox, so that signing
		// BillKids01 leaves the queue full with mail still waiting.
		Input("queuetask BillKids02");
		Input("queuetask BillKids03");
		WaitForMail("BillKids01");
		Input("addtask BillKids04");
		EnterWhiteHouse();
		Vote("up", "up", "up");
		Click(Desk + "_signature/_buttonSign");
		Engine.Run(5f);

		look = Look();
		Assert.Contains(Desk + "_message: \"Your task list is full. The rest of the mail will wait.\"", look);
		Assert.Contains(Desk + "_mailboxCount: \"1\"", look);
		Assert.Contains(Desk + "_buttonLeave [button]", look);
		Assert.DoesNotContain(Desk + "_lawProposal", look);
		// The signed bill is queued behind BillKids03, and the remaining mail stays in the mailbox
		// count.
		Assert.Equal(new[] { "BillKids03", "BillKids01" }, Game.instance.session.playerTasks.ToArray());
	}

	#region Steps

	private static void WaitForMail(string taskId)
	{
		// At most 30 runs of half a second, 15 s of game time, before the final assert fails.
		for(int i = 0; i < 30 && !Game.instance.session.mailboxQueue.Contains(taskId); i++)
		{
			Engine.Run(0.5f);
		}
		Assert.Contains(taskId, Game.instance.session.mailboxQueue);
	}

	private static void EnterWhiteHouse()
	{
		Click("BackCanvas/GameplayView/_buildings/whiteHouse/_pointerListeners");
		Engine.Run(3f);
		Assert.True(View<WhiteHouseView>().gameObject.activeSelf);
	}

	// Enters until the bill of that title is on the desk; other mail is left there and goes back to the mailbox.
	private static void OpenMail(string title)
	{
		EnterWhiteHouse();
		// At most five leave-and-enter rounds; each exit sends the unwanted mail back to the
		// mailbox so that other mail can come to the desk.
		for(int i = 0; i < 5 && !Look().Contains("_title: \"" + title + "\""); i++)
		{
			Click(Desk + "_buttonLeave");
			Engine.Run(3f);
			EnterWhiteHouse();
		}
		Assert.Contains(Desk + "_lawProposal/_lawPaperControl/_title: \"" + title + "\"", Look());
	}

	// One thumb per policy, "up" or "down".
	private static void Vote(params string[] thumbs)
	{
		for(int i = 0; i < thumbs.Length; i++)
		{
			// The index picks the vote row, and any value other than "up" clicks thumbsDown.
			Click(Desk + "_lawProposal/_votes[" + i + "]/" + (thumbs[i] == "up" ? "thumbsUp" : "thumbsDown"));
		}
	}

	#endregion
}
