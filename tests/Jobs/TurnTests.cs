using UnityEngine;
using Xunit;

public class TurnTests : YearTest
{
	[Fact]
	public void TurnsClockEventsAndEndOfYear()
	{
		ToFirstYearMessage();
		GameSession session = Game.instance.session;
		Assert.Contains("HudView/_clock/_yearText: \"YEAR 1\"", Look());
		Assert.Contains("\"Your first year begins. Check the White House mailbox for bills.\"", Look());
		CloseAide();

		// the bills at 3 s and 12 s come, the diplomacy at 22 s not yet
		Assert.Contains("Time set to: 20", Input("settime 20"));
		Assert.Contains("GameplayView/_mailboxText: \"2\"", Look());
		Engine.Run(3f);
		Assert.Contains("GameplayView/_mailboxText: \"3\"", Look());
		// Approval starts at 60, so any value below 60 shows decay over the timed year.
		Assert.True(session.approvalRating < 60f);

		// the clock runs out: the year's intermission, then year 2
		Input("settime 119");
		CloseAide();
		Engine.Run(2f);
		Assert.Contains("IntermissionView/_content: \"The first year is over.\"", Look());
		ContinueIntermission();
		Assert.Equal(2, session.currentTurn);
		Assert.Contains("HudView/_clock/_yearText: \"YEAR 2\"", Look());
	}

	[Fact]
	public void ApprovalDecaysOnlyInTimedYears()
	{
		StartNewGame();
		GameSession session = Game.instance.session;
		Engine.Run(20f);
		// The inauguration is untimed, so 20 s leaves approval at its starting 60.
		Assert.Equal(60f, session.approvalRating);

		EndYear();
		CloseAide();
		float start = session.approvalRating;
		float time = Game.instance.turnTimer.time;
		Engine.Run(5f);
		float decay = SettingsManager.instance.settings.generalSettings.approvalDecay;
		// The elapsed timer time is used instead of the 5 s run, since it is the timer that drives
		// decay; the check is to 2 decimals.
		Assert.Equal(start + decay * (Game.instance.turnTimer.time - time), session.approvalRating, 2);
	}

	[Fact]
	public void TurnTimerNeverEndsTheInaugurationAndStopsForHelp()
	{
		// duration -1: the inauguration waits for the agenda however long it takes
		StartNewGame();
		CloseAide();
		// At 130 s the clock is well past 120 and the turn is still 0.
		Engine.Run(130f);
		Assert.Equal(0, Game.instance.session.currentTurn);
		Assert.False(Game.instance.turnTimer.complete);
		Assert.True(Game.instance.turnTimer.time > 120f);
		Assert.False(View<IntermissionView>().gameObject.activeSelf);

		// a timed year: stopping the clock stops the walk, starting it goes on walking
		EndYear();
		CloseAide();
		GameplayView gameplay = View<GameplayView>();
		// The airport click starts the walk; Help then stops the clock while the walk is under
		// way.
		Click("BackCanvas/GameplayView/_buildings/airport/_pointerListeners");
		Click("MidCanvas/HudView/_buttonHelp");
		Vector3 stopped = gameplay.player.transform.position;
		float time = Game.instance.turnTimer.time;
		Engine.Run(3f);
		Assert.False(Game.instance.turnTimer.active);
		Assert.Equal(time, Game.instance.turnTimer.time);
		Assert.Equal(stopped, gameplay.player.transform.position);

		Click("MidCanvas/HelpView/_buttonBack");
		Engine.Run(3f);
		Assert.True(Game.instance.turnTimer.time > time);
		Assert.Equal(12, Game.instance.session.waypointID);
		Assert.Contains("DelegationView/_content/header: \"Airport\"", Look());
	}

	// An unfinished current task expires with the year and is charged to the war once, as a queued one is.
	[Fact]
	public void ExpiredCurrentTaskChargedToTheWarOnce()
	{
		ToFirstYearMessage();
		CloseAide();
		Input("startwar true");
		// The meter starts at 50, so the printed 40 shows that the expired tasks were charged only
		// once.
		Input("setwarmeter 50");
		Input("queuetask Military01");
		Input("queuetask Diplomacy02");
		Assert.Equal("Military01", Game.instance.session.currentTaskId);
		Input("endturn");
		// After endturn the aide's bubble has to be dismissed before the year can end.
		Click("MidCanvas/AideView/_speechBubble/_dismissButton");
		Engine.Run(5f);
		Assert.Contains("Progress to end of war diplomacy: 40/100", Input("printwarinfo"));
	}
}
