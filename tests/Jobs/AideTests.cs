/*
 * Drives the aide through console commands, clicks and engine time, then checks both what the
 * scene shows and the session's war state and task list. Bubble and Papers both extend the Aide
 * path, so every path here starts under MidCanvas/AideView. Each bubble must be dismissed before
 * the next one or the papers appear, so the clicks in each test follow the aide's message order. A
 * missing or extra message makes a later Look fail. Engine.Run gives time-based steps, such as a
 * signature taking effect, room to finish.
 */
using UnityEngine;
using Xunit;

public class AideTests : SceneTest
{
	private const string Aide = "MidCanvas/AideView/";
	private const string Bubble = Aide + "_speechBubble/";
	private const string Papers = Aide + "_papers/mount/";

	// Job 10: the war declaration signed, a military proposal into the queue, then the peace treaty.
	[Fact]
	public void AideWarMilitaryAndPeace()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		// Input returns the console's reply, so the command's own answer is checked before the
		// aide's first message.
		Assert.Contains("War started!", Input("startwar"));
		Assert.Contains(Bubble + "_content: \"Mister President, Congress has declared war on ", Look());
		Click(Bubble + "_dismissButton");
		string look = Look();
		Assert.Contains(Papers + "warPrefab/_paragraph3: \"Congress has drafted a declaration of war for your signature.\"", look);
		Assert.Contains(Papers + "signaturePrefab/_buttonVeto [button]", look);
		// After signing, the aide needs a second of engine time before it reports the signature.
		Click(Papers + "signaturePrefab/_buttonSign");
		Engine.Run(1f);
		Assert.Contains(Bubble + "_content: \"You signed the declaration of war.\"", Look());
		Click(Bubble + "_dismissButton");
		Assert.Contains(Bubble + "_content: \"We are now at war with ", Look());
		Click(Bubble + "_dismissButton");
		// Once the last message is dismissed, the aide view hides itself; the war is then on and
		// its first turn is counted as 1.
		Assert.False(View<AideView>().gameObject.activeSelf);
		Assert.Equal(WarState.War, session.warState);
		Assert.Equal(1, session.warTurn);

		// BillKids02 is queued before the military crisis arrives, yet once the papers are closed
		// the task list holds only Military01.
		Input("queuetask BillKids02");
		Input("addtask Military01");
		Assert.Contains(Bubble + "_content: \"The Department of Defense needs your orders on a new crisis.\"", Look());
		Click(Bubble + "_dismissButton");
		Assert.Contains(Papers + "militaryPrefab/_description: \"Enemy ships block the harbor of ", Look());
		Click(Aide + "_buttonClose");
		Engine.Run(1f);
		Assert.False(View<AideView>().gameObject.activeSelf);
		Assert.Equal(new[] { "Military01" }, session.playerTasks);
		Assert.Contains("_taskQueueControl/QueuedTaskControl/_headerText: \"MILITARY\"", Look());

		// Ending the war also empties the task list, so the military task does not outlive the
		// war.
		Assert.Contains("War ended!", Input("endwar"));
		Assert.Empty(session.playerTasks);
		Assert.Contains("has signed a peace treaty. The war is over.\"", Look());
		Click(Bubble + "_dismissButton");
		Click(Aide + "_buttonClose");
		Engine.Run(1f);
		Assert.False(View<AideView>().gameObject.activeSelf);
		Assert.Equal(WarState.Peace, session.warState);
	}

	// A vetoed declaration is overridden by Congress: the war comes all the same.
	[Fact]
	public void WarVetoIsOverridden()
	{
		IntoFirstYear();
		Input("startwar");
		Click(Bubble + "_dismissButton");
		// Three seconds after the veto it is reported and the state is still Peace; two more
		// seconds bring the override.
		Click(Papers + "signaturePrefab/_buttonVeto");
		Engine.Run(3f);
		Assert.Contains(Bubble + "_content: \"You vetoed the declaration of war.\"", Look());
		Assert.Equal(WarState.Peace, Game.instance.session.warState);
		Click(Bubble + "_dismissButton");
		Engine.Run(2f);
		Assert.Contains(Bubble + "_content: \"Congress has overridden your veto.\"", Look());
		Click(Bubble + "_dismissButton");
		// The override message is followed by one more bubble before the aide closes and the state
		// turns to War.
		Click(Bubble + "_dismissButton");
		Assert.False(View<AideView>().gameObject.activeSelf);
		Assert.Equal(WarState.War, Game.instance.session.warState);
	}

	// Each approval warning shows once: low, then nearly zero, then nothing more.
	[Fact]
	public void ApprovalWarningsOnce()
	{
		IntoFirstYear();
		// 15 is low enough for the first warning and 3 for the second; 12, and a drop to 2 after
		// rising back to 15, show none.
		Input("setapproval 15");
		Assert.Contains(Bubble + "_content: \"Your approval rating is getting low. Sign good policies and finish your tasks.\"", Look());
		DismissAide();
		Input("setapproval 12");
		Assert.False(View<AideView>().gameObject.activeSelf);
		Input("setapproval 3");
		Assert.Contains(Bubble + "_content: \"Your approval rating has nearly hit zero!\"", Look());
		DismissAide();
		Input("setapproval 15");
		Input("setapproval 2");
		Assert.False(View<AideView>().gameObject.activeSelf);
	}

	// A message that comes while the player is near the building waits until the player is out again.
	[Fact]
	public void MessageQueuedNearDestination()
	{
		IntoFirstYear();
		PlayerControl player = View<GameplayView>().player;
		// Click reports whether anything took the click; the loop then steps at most 300 frames
		// until the player reaches the defense building.
		Assert.True(UnityEngine.EventSystems.EventSystem.Click("BackCanvas/GameplayView/_buildings/defense/_pointerListeners"));
		for(int i = 0; i < 300 && !player.isNearDestination; i++)
		{
			Engine.Step();
		}
		Assert.True(player.isNearDestination);
		// Unlike Input, HandleInput with a single Step leaves the player near the building, so the
		// message is held: the view stays hidden with one message counted in its queue.
		Program.HandleInput("startwar");
		Engine.Step();
		Assert.False(View<AideView>().gameObject.activeSelf);
		Assert.Equal(1, View<AideView>().queuedMessageCount);

		// Three seconds on, the delegation view has opened instead; the held war message appears
		// only after leaving it and three more seconds.
		Engine.Run(3f);
		Assert.True(View<DelegationView>().gameObject.activeSelf);
		Assert.False(View<AideView>().gameObject.activeSelf);
		Click("MidCanvas/DelegationView/_content/buttonLeave");
		Engine.Run(3f);
		Assert.Contains(Bubble + "_content: \"Mister President, Congress has declared war on ", Look());
	}

	#region Steps

	#endregion
}
