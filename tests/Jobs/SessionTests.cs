using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class SessionTests : SceneTest
{
	// Bills and diplomacy share the slots left after the reserved military ones; military tasks only get those.
	[Fact]
	public void QueueSlotsKeepMilitarySlotsReserved()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		// The first task queued becomes the current task, so BillDefense01 is not in playerTasks
		// at the end.
		Input("queuetask BillDefense01");
		Input("queuetask BillDefense02");
		Assert.Contains("Queued task", Input("queuetask Diplomacy02"));
		// Two non-military tasks fill the shared slots, so a third bill is refused while a
		// military task still fits in the reserved slot.
		Assert.Contains("Task queue is full!", Input("queuetask BillDefense03"));
		Assert.Contains("Queued task", Input("queuetask Military01"));
		// With the reserved slot taken as well, the queue of three is full even for military
		// tasks.
		Assert.Contains("Task queue is full!", Input("queuetask Military02"));
		Assert.Equal(new[] { "BillDefense02", "Diplomacy02", "Military01" }, session.playerTasks);

		// a military proposal that has no slot left is not offered
		Input("startwar true");
		// On a full queue the military proposal is refused and the aide never opens to offer it.
		Assert.Contains("Player queue is full!", Input("addtask Military03"));
		Assert.False(View<AideView>().gameObject.activeSelf);
	}

	// A batch of next bills holds one per department and two more, none of the player's issue; a department
	// with no bills left is made up from another.
	[Fact]
	public void NextBillsAcrossDepartments()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		List<BillTaskContent> batch = DrawBatch(session);
		// Six departments plus two more make 8 ids, and all are distinct, so no bill comes twice
		// in one batch.
		Assert.Equal(8, batch.Select(x => x.id).Distinct().Count());
		for(int d = 0; d < 6; d++)
		{
			Assert.Contains(batch, x => (int)x.department == d);
		}
		// IntoFirstYear sets the player's issue to Education.
		Assert.DoesNotContain(batch, x => x.issue == IssueType.Education);

		// Once every Defense bill is complete, the batch still holds 8 and is made up from the
		// other departments.
		foreach(BaseTaskContent bill in ContentManager.instance.GetTasks(TaskType.Bill).Cast<BillTaskContent>().Where(x => x.department == DepartmentType.Defense))
		{
			session.GetTask(bill.id).state = BaseTaskState.State.Complete;
		}
		batch = DrawBatch(session);
		Assert.Equal(8, batch.Select(x => x.id).Distinct().Count());
		Assert.DoesNotContain(batch, x => x.department == DepartmentType.Defense);
	}

	// When the war ends, the war diplomacy in the mailbox is replaced by peace diplomacy not yet completed.
	[Fact]
	public void WarDiplomacyReplacedAtPeace()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("startwar true");
		Input("addtask Diplomacy14");
		Input("addtask Diplomacy02");
		Input("addtask Diplomacy16");
		Engine.Run(1f);
		Assert.Contains("Diplomacy14", session.mailboxQueue);
		Assert.Contains("Diplomacy16", session.mailboxQueue);
		int count = session.mailboxQueue.Count;
		// Every other peace diplomacy is completed below, so the replacements can only be these
		// two.
		string[] open = { "Diplomacy20", "Diplomacy21" };
		foreach(BaseTaskContent peace in ContentManager.instance.GetTasks(TaskType.Diplomacy).Cast<DiplomacyTaskContent>().Where(x => x.warState == WarState.Peace && !open.Contains(x.id)))
		{
			session.GetTask(peace.id).state = BaseTaskState.State.Complete;
		}

		Input("endwar");
		// The replacement is one for one: two war letters leave and two peace letters come in, so
		// the count stays the same.
		Assert.Equal(count, session.mailboxQueue.Count);
		Assert.Contains("Diplomacy02", session.mailboxQueue);
		Assert.Contains(open[0], session.mailboxQueue);
		Assert.Contains(open[1], session.mailboxQueue);
		Assert.DoesNotContain(session.mailboxQueue, x => ContentManager.instance.GetTask(x).type == TaskType.Diplomacy && ((DiplomacyTaskContent)ContentManager.instance.GetTask(x)).warState == WarState.War);
	}

	// The whole session written by Save() reads back the same through Load().
	[Fact]
	public void SaveAndLoadRoundTrip()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("quickstart");
		Input("addtask BillKids02");
		Input("setapproval 42");
		Engine.Run(1f);
		string data = session.Save();

		GameSession loaded = new GameSession();
		loaded.Load(data);
		// Saving the loaded session gives back the same string, so nothing is lost or added in the
		// round trip.
		Assert.Equal(data, loaded.Save());
		Assert.Equal("Diplomacy01", loaded.currentTaskId);
		Assert.Equal(session.playerTasks, loaded.playerTasks);
		Assert.Equal(session.mailboxQueue, loaded.mailboxQueue);
		Assert.Contains("BillKids02", loaded.mailboxQueue);
		Assert.Equal(session.approvalRating, loaded.approvalRating);
		// IntoFirstYear leaves the session in year 1 with issue Education.
		Assert.Equal(1, loaded.currentTurn);
		Assert.Equal(IssueType.Education, loaded.issue);
		Assert.Equal(session.gameEvents.Count, loaded.gameEvents.Count);
		Assert.Equal(DiplomacyTaskState.SelectedDelegate.SecretaryOfState, ((DiplomacyTaskState)loaded.GetTask("Diplomacy02")).selectedDelegate);
		Assert.Equal(BaseTaskState.State.Ready, loaded.GetTask("BillKids02").state);
	}

	// With the war meter full, the next diplomacy ends the war, unless the player already holds such a letter;
	// bills held alongside don't get in the way.
	[Fact]
	public void EndWarDiplomacyOnceWarMeterIsFull()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("startwar true");
		Input("setwarmeter 100");
		// These bills are held alongside, to show that they don't stop the end-war draw.
		Input("queuetask BillKids02");
		Input("queuetask BillKids03");

		Game.instance.AddRandomTask(TaskType.Diplomacy, true);
		DiplomacyTaskContent drawn = (DiplomacyTaskContent)ContentManager.instance.GetTask(session.mailboxQueue.Last());
		Assert.True(drawn.endWar);

		// With this letter in the queue the player already holds one, so the next draw is an
		// ordinary war diplomacy.
		Input("queuetask Diplomacy12");
		Game.instance.AddRandomTask(TaskType.Diplomacy, true);
		drawn = (DiplomacyTaskContent)ContentManager.instance.GetTask(session.mailboxQueue.Last());
		Assert.False(drawn.endWar);
		Assert.Equal(WarState.War, drawn.warState);
	}

	// With full agenda support, agenda bills still to be given come to the mailbox, each once.
	[Fact]
	public void AgendaBillsWhileAvailable()
	{
		IntoFirstYear();
		GameSession session = Game.instance.session;
		Input("setagenda 100");
		// This makes at most 30 draws and stops early at two agenda bills; only one is required.
		for(int i = 0; i < 30 && session.mailboxQueue.Count(x => IsAgendaBill(x)) < 2; i++)
		{
			Game.instance.AddRandomTask(TaskType.Bill, true);
		}

		List<string> agenda = session.mailboxQueue.Where(x => IsAgendaBill(x)).ToList();
		Assert.NotEmpty(agenda);
		Assert.Equal(agenda.Count, agenda.Distinct().Count());
		Assert.All(agenda, x => Assert.Equal(BaseTaskState.State.Ready, session.GetTask(x).state));
	}

	#region Steps

	// Draws bills until the batch of next bills runs out: the whole batch.
	private static List<BillTaskContent> DrawBatch(GameSession session)
	{
		List<BillTaskContent> batch = new List<BillTaskContent>();
		// This draws at least once, so a batch is taken even when nextBills is empty at the start.
		do
		{
			batch.Add((BillTaskContent)ContentManager.instance.GetTask(session.GetNextBill().id));
		}
		while(session.nextBills.Count > 0);
		return batch;
	}

	private static bool IsAgendaBill(string id)
	{
		// For content that is not a bill, "as" gives null, which counts as not an agenda bill.
		BillTaskContent bill = ContentManager.instance.GetTask(id) as BillTaskContent;
		return bill != null && bill.issue == IssueType.Education;
	}

	#endregion
}
