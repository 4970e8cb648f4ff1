/*
 * Drives the developer console: each test feeds command lines to Input, checks the text it
 * returns, then reads session state or view activity to see what changed. The first test runs the
 * whole command table in an order that matters, with queue commands before quickstart and endgame
 * last, because its end screen is asserted afterwards. The other tests cover rejected arguments,
 * the full-queue rule and military tasks needing a war.
 */
using System.Linq;
using Xunit;

public class ConsoleTests : SceneTest
{
	[Fact]
	public void DeveloperConsoleAnswersEveryCommand()
	{
		string help = Input("help");
		// Thirty lines match the 28 commands in the table plus help and clearsave. Trim drops a
		// trailing newline that would otherwise split into an extra empty entry.
		Assert.Equal(30, help.Trim().Split('\n').Length);
		Assert.Contains("settime - settime [time]: sets the game time.", help);
		Assert.Contains("Cleared save!", Input("clearsave"));

		StartNewGame();
		// Each pair is a command line and a fragment its output must contain. Order matters:
		// unqueuetask removes what queuetask just added, and printwarinfo and endwar need the war
		// that startwar begins.
		string[][] commands = new string[][]
		{
			new string[] { "addtask BillKids01", "Added task 'BillKids01'!" },
			new string[] { "clearqueue", "Queue cleared!" },
			new string[] { "queuetask Diplomacy01", "Queued task 'Diplomacy01'!" },
			new string[] { "unqueuetask Diplomacy01", "Removed queued task 'Diplomacy01'!" },
			new string[] { "reloadwebconfig", "Successfully reloaded web config!" },
			new string[] { "setavatar 3", "Set avatar to Avatar3" },
			new string[] { "startwar true", "War started!" },
			new string[] { "printwarinfo", "Currently at war with" },
			new string[] { "endwar", "War ended!" },
			new string[] { "setapproval 50", "Approval rating set to 50" },
			new string[] { "setagenda 40", "Agenda support set to 40" },
			new string[] { "login alice secret", "Login failed!" },
			new string[] { "quickstart", "Added tasks." },
			new string[] { "setissue Deficit", "Set issue to: Deficit" },
			new string[] { "invitetocongress", "Invited! You're so cool!" },
			new string[] { "setwarmeter 2", "War meter set to 2" },
			new string[] { "savegame", "Saving game..." },
			new string[] { "setdifficult Fast", "Difficulty set to Fast" },
			new string[] { "showcongresscutscene", "Showing congress cutscene..." },
			new string[] { "mockdisconnection", "Disconnected!" },
			new string[] { "mockconnection", "Reconnected!" },
			new string[] { "ragequitcongress", "You can't rage quit if you aren't in congress." },
			new string[] { "cheevos", "Failed to complete game!" },
			new string[] { "heartbeat", "Heartbeat failure!" },
			new string[] { "settime 10", "Time set to: 10" },
			new string[] { "showintermission Turn4", "Showing intermission: Turn4" },
			new string[] { "endturn", "Turn ended!" },
			new string[] { "endgame true", "Ending game..." },
		};
		foreach(string[] command in commands)
		{
			string output = Input(command[0]);
			Assert.Contains(command[1], output);
			// Contains alone would pass if the expected text came alongside an error, so any
			// "Error:" in the output fails the command too.
			Assert.DoesNotContain("Error:", output);
		}
		Assert.True(View<EndScreenView>().gameObject.activeSelf);
	}

	[Fact]
	public void BadOrMissingArgumentsChangeNothing()
	{
		StartNewGame();
		float approval = Game.instance.session.approvalRating;

		// Each input hits a different check: argument count, an unparsable number or boolean, an
		// unknown difficulty, intermission or task ID, a task not in the queue, and an unknown
		// command.
		Assert.Contains("Command requires one parameter!", Input("setapproval"));
		Assert.Contains("Invalid amount!", Input("setapproval lots"));
		Assert.Contains("Command requires two parameters!", Input("login alice"));
		Assert.Contains("Invalid parameter!", Input("startwar maybe"));
		Assert.Contains("Invalid difficulty!", Input("setdifficult Hard"));
		Assert.Contains("Invalid intermission!", Input("showintermission Turn9"));
		Assert.Contains("No task found with ID 'Nothing'!", Input("addtask Nothing"));
		Assert.Contains("That task is not currently in the player's queue!", Input("unqueuetask BillDefense01"));
		Assert.Contains("Unknown command: fly.", Input("fly"));

		// The state these commands would have changed keeps the new game's values.
		Assert.Equal(approval, Game.instance.session.approvalRating);
		Assert.Equal(WarState.Peace, Game.instance.session.warState);
		Assert.Equal(GameDifficultyType.Normal, Game.instance.session.difficulty);
		Assert.False(View<IntermissionView>().gameObject.activeSelf);
	}

	[Fact]
	public void QueueTaskStopsAtAFullQueue()
	{
		StartNewGame();
		Input("quickstart");
		// The rejected queuetask must leave this snapshot identical in content and order.
		string[] queued = Game.instance.session.playerTasks.ToArray();

		Assert.Contains("Task queue is full!", Input("queuetask BillDefense01"));
		Assert.Equal(queued, Game.instance.session.playerTasks.ToArray());
		Assert.Contains("Removed queued task 'BillKids01'!", Input("unqueuetask BillKids01"));
		Assert.Contains("Queued task 'BillDefense01'!", Input("queuetask BillDefense01"));
		Assert.Contains("BillDefense01", Game.instance.session.playerTasks);
	}

	[Fact]
	public void MilitaryTasksWaitForAWar()
	{
		StartNewGame();
		// A refused military task leaves the aide's message count unchanged; an accepted one adds
		// exactly one.
		int queued = View<AideView>().queuedMessageCount;

		Assert.Contains("Cannot add military task during peacetime!", Input("addtask Military01"));
		Assert.Equal(queued, View<AideView>().queuedMessageCount);
		Input("startwar true");
		Assert.Contains("Added task 'Military01'!", Input("addtask Military01"));
		Assert.Equal(queued + 1, View<AideView>().queuedMessageCount);
	}
}
