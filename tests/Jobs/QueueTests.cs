/*
 * Drives the HUD task queue and the current task through clicks and console input after a
 * quickstart fills the queue. The first test swaps a queued bill into the current slot. It then
 * opens the full preview, which stops the turn timer, so that a click on the queue and three
 * seconds of running change neither the clock nor the current task. Leaving the full preview
 * restarts the clock. The second test ends a war-time turn with the war meter at 50. It follows
 * the aide's message and the intermission into year 2, where no queue is shown or clickable.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class QueueTests : SceneTest
{
	/// <summary>
	/// Path prefixes into the HUD; lines of Look() begin with such paths, so the tests match them
	/// with Contains and StartsWith.
	/// </summary>
	private const string Queue = "MidCanvas/HudView/_sidebarMount/_sidebarPrefab/_taskQueueControl/";
	private const string Current = "MidCanvas/HudView/_currentTaskControl/";

	// Job 11: a queued task swapped with the current one; the full preview stops the clock and blocks swaps.
	[Fact]
	public void TaskQueueAndCurrentTask()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("quickstart");
		string look = Look();
		Assert.Contains(Current + "_papers/papersMount/diplomacyPrefab/_dignitaryName: \"Ana Berg\"", look);
		Assert.Contains(Queue + "QueuedTaskControl#3/_headerText: \"BILL\"", look);

		Click(Queue + "QueuedTaskControl#3/_button");
		Engine.Run(2f);
		Assert.Equal("BillKids01", session.currentTaskId);
		Assert.Equal(new[] { "Diplomacy01", "Military01", "Diplomacy02" }, session.playerTasks);
		look = Look();
		Assert.Contains(Current + "_papers/papersMount/lawPrefab/_title: \"School Lunch Act\"", look);
		// Counts the queue's lines that end in "[button]", that is, the clickable queued tasks:
		// three remain after the swap.
		Assert.Equal(3, look.Split('\n').Count(x => x.StartsWith(Queue) && x.EndsWith("[button]")));

		Click(Current + "_buttonPreview");
		Assert.Equal(CurrentTaskControl.State.FullPreview, View<HudView>().currentTaskControl.state);
		Assert.False(Game.instance.turnTimer.active);
		// Captured while the clock is stopped, so the comparison after the three-second run can be
		// exact.
		float time = Game.instance.turnTimer.time;
		Click(Queue + "QueuedTaskControl/_button");
		Engine.Run(3f);
		Assert.Equal(time, Game.instance.turnTimer.time);
		Assert.Equal("BillKids01", session.currentTaskId);

		Click(Current + "_buttonFull");
		Assert.Equal(CurrentTaskControl.State.Preview, View<HudView>().currentTaskControl.state);
		Assert.True(Game.instance.turnTimer.active);
		Assert.True(Game.instance.turnTimer.time > time);
	}

	// At the turn's end the unfinished diplomacy and military tasks expire with their penalties; bills stay.
	[Fact]
	public void ExpiryPenaltiesAtTurnEnd()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("quickstart");
		Input("startwar true");
		Input("setwarmeter 50");
		Input("endturn");
		Assert.Contains("MidCanvas/AideView/_speechBubble/_content: \"The year is over. Unfinished letters and military tasks have expired.", Look());
		float approval = session.approvalRating;
		Click("MidCanvas/AideView/_speechBubble/_dismissButton");
		Engine.Run(5f);

		Assert.True(View<IntermissionView>().gameObject.activeSelf);
		// Each of the three expired tasks costs 4 approval; the third argument makes the float
		// comparison round to 3 decimal places.
		Assert.Equal(approval - 4 - 4 - 4, session.approvalRating, 3);
		// War progress ends at 40 from the 50 set before the turn ended.
		Assert.Equal(40, session.endWarProgress);
		foreach(string id in new[] { "Diplomacy01", "Military01", "Diplomacy02" })
		{
			Assert.Equal(BaseTaskState.State.Failed, session.GetTask(id).state);
		}
		Assert.Equal("BillKids01", session.currentTaskId);
		Assert.Empty(session.playerTasks);

		ContinueIntermission();
		Engine.Run(2f);
		string look = Look();
		Assert.Contains("MidCanvas/HudView/_clock/_yearText: \"YEAR 2\"", look);
		Assert.DoesNotContain(Queue, look);
		// EventSystem.Click returns false here, so the queue button is not just missing from
		// Look() but cannot be clicked at all.
		Assert.False(EventSystem.Click(Queue + "QueuedTaskControl/_button"));
	}

	#region Steps

	#endregion
}
