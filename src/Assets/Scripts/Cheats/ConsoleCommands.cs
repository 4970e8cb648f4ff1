/*
 * Registers debug console commands on the CommandConsole attached to the same object, and
 * implements each command as a handler. A handler takes the typed arguments and returns the text
 * the console shows. Most handlers check the argument count and parse the value, then write
 * straight into shared game singletons such as the current session, the turn timer and the view
 * manager. Commands that reach the network return a status line at once and report the outcome
 * later through success and failure callbacks that add console messages. The cheevos command
 * chains these callbacks into a loop driven by a countdown field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Filament.Console;

[RequireComponent(typeof(CommandConsole))]
public class ConsoleCommands : MonoBehaviour
{
	private CommandConsole _console;
	/// <summary>
	/// Counts the completions the cheevos loop still has to request. The command sets it to 25, and
	/// it drops by one before each CompleteGame call.
	/// </summary>
	private int _cheevosCount;

	void Start()
	{
		// Every command name is bound to its help text and its handler. Handlers receive the words
		// after the name as args, and the string they return serves as the reply.
		_console = GetComponent<CommandConsole>();
		_console.commands.SetCommand("addtask", "addtask [taskID]: Gives the specified task to the player.", CommandAddTask);
		_console.commands.SetCommand("clearqueue", "clearqueue: Clears the player's task queue.", CommandClearQueue);
		_console.commands.SetCommand("queuetask", "queuetask [taskID]: Adds the specified task to the player's task queue.", CommandQueueTask);
		_console.commands.SetCommand("unqueuetask", "queuetask [taskID]: Removes the specified task to the player's task queue.", CommandUnqueueTask);
		_console.commands.SetCommand("reloadwebconfig", "reloadwebconfig: Reloads the web config file.", CommandReloadWebConfig);
		_console.commands.SetCommand("setavatar", "setchar [0-6]: Sets the avatar (head) of the player's character.", CommandSetAvatar);
		_console.commands.SetCommand("startwar", "startwar {true|false}: Starts the war. If true is passed as the first parameter, the aide prompt is not shown.", CommandStartWar);
		_console.commands.SetCommand("endwar", "endwar: Ends the war.", CommandEndWar);
		_console.commands.SetCommand("endturn", "endturn: Ends the current turn.", CommandEndTurn);
		_console.commands.SetCommand("setapproval", "setapproval [amount]: Sets the player's approval rating to the specified amount.", CommandSetApproval);
		_console.commands.SetCommand("setagenda", "setagenda [amount]: Sets the player's agenda support to the specified amount.", CommandSetAgenda);
		_console.commands.SetCommand("printwarinfo", "printwarinfo: Prints information about the war.", CommandPrintWarInfo);
		_console.commands.SetCommand("login", "login [username] [password]: Login in to braneVan with the specified credentials.", CommandLogin);
		_console.commands.SetCommand("quickstart", "quickstart: Populates the player's queue with tasks.", CommandQuickStart);
		_console.commands.SetCommand("setissue", "setissue [issueid]: Sets the player's agenda issue.", CommandSetIssue);
		_console.commands.SetCommand("showintermission", "showintermission [intermission]: Shows the specified intermission.", CommandShowIntermission);
		_console.commands.SetCommand("invitetocongress", "invitetocongress: Invites the player to congress.", CommandInviteToCongress);
		_console.commands.SetCommand("endgame", "endgame {true|false}: Ends the game. If true is passed as the first paameter the game ends as a perfect game.", CommandEndGame);
		_console.commands.SetCommand("setwarmeter", "setwarmeter [amount]: sets the war meter to the specified amount.", CommandSetWarMeter);
		_console.commands.SetCommand("savegame", "savegame: Manually saves the game. May cause errors/crashes!.", CommandSaveGame);
		_console.commands.SetCommand("setdifficult", "setdifficult [Normal|Hard]: Sets the game difficulty.", CommandSetDifficulty);
		_console.commands.SetCommand("showcongresscutscene", "showcongresscutscene: shows the congress cutscene.", CommandShowCongressCutscene);
		_console.commands.SetCommand("clearsave", "clearsave: clears any save data.", CommandClearSave);
		_console.commands.SetCommand("mockdisconnection", "mockdisconnection: mocks a network failure.", CommandMockDisconnection);
		_console.commands.SetCommand("mockconnection", "mockconnection: mocks a network reconnection.", CommandMockConnection);
		_console.commands.SetCommand("ragequitcongress", "ragequitcongress: forces president to rage quit and leave congress.", CommandRageQuitCongress);
		_console.commands.SetCommand("cheevos", "cheevos: unlocks all acheivements.", CommandCheevos);
		_console.commands.SetCommand("heartbeat", "heartbeat: sends a heart beat.", CommandHeartBeat);
		_console.commands.SetCommand("settime", "settime [time]: sets the game time.", CommandSetTime);
	}

	string CommandSetTime(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		float time = 0;
		// On bad input TryParse leaves the timer untouched, so "abc" returns the error while
		// "12.5" sets the time to 12.5.
		if(!float.TryParse(args[0], out time))
		{
			return "Invalid amount!";
		}

		Game.instance.turnTimer.time = time;
		return "Time set to: " + time;
	}

	string CommandHeartBeat(string[] args)
	{
		// The request runs asynchronously, so this reply prints at once. The heartbeat's result
		// arrives later as its own console message from one of the two callbacks below.
		WebManager.instance.Heartbeat(CommandHeartBeat_Success, CommandHeartBeat_Failure);
		return "unce unce";
	}

	void CommandHeartBeat_Success()
	{
		_console.AddMessage("Heartbeat success!");
	}

	void CommandHeartBeat_Failure()
	{
		_console.AddMessage("Heartbeat failure!");
	}

	string CommandCheevos(string[] args)
	{
		// Resetting to 25 means that running the command again restarts the count. The first
		// request goes out at once and the rest follow one at a time from the success chain.
		_cheevosCount = 25;
        CommandCheevos_Request();
		return "Completing game 25 times...";
	}

    void CommandCheevos_Request()
    {
        // Each pass completes a game, then on success starts a new game, then on that success
        // returns here. From 25 the counter reads 24 after the first call and the loop stops when
        // a pass begins at 0, which gives 25 CompleteGame requests. A failure at either step ends
        // the chain and leaves the counter where it stopped.
        if (_cheevosCount > 0)
        {
            _cheevosCount--;
            WebManager.instance.CompleteGame(9000, CommandCheevos_CompleteGame_Success, CommandCheevos_CompleteGame_Failure);
        }
    }

    void CommandCheevos_CompleteGame_Failure()
    {
        _console.AddMessage("Failed to complete game!");
    }

    void CommandCheevos_CompleteGame_Success()
    {
        // Only a successful completion reaches the new-game step, and that step's success is the
        // only path back to CommandCheevos_Request.
        WebManager.instance.StartNewGame(CommandCheevos_NewGame_Success, CommandCheevos_NewGame_Failure);
    }

    void CommandCheevos_NewGame_Failure()
    {
        _console.AddMessage("Failed to start new game!");
    }

    void CommandCheevos_NewGame_Success()
    {
        _console.AddMessage("Game completes remaining: " + _cheevosCount);
        CommandCheevos_Request();
    }

	string CommandRageQuitCongress(string[] args)
	{
		// A missing view and an inactive view both count as not being in congress. Only a visible
		// SpeechView gets hidden.
		SpeechView speechView = ViewManager.instance.GetView<SpeechView>();

		if(speechView == null)
		{
			return "You can't rage quit if you aren't in congress.";
		}

		if(!speechView.gameObject.activeInHierarchy)
		{
			return "You can't rage quit if you aren't in congress.";
		}

		speechView.Hide();

		return "RAGE";
	}

	string CommandMockConnection(string[] args)
	{
		// This only sets the flag. The repeating heartbeat cancelled by mockdisconnection is not
		// scheduled again here.
		WebManager.instance.isConnected = true;
		return "Reconnected!";
	}

	string CommandMockDisconnection(string[] args)
	{
		WebManager.instance.isConnected = false;
		// CancelInvoke with a method name stops every pending Invoke or InvokeRepeating of that
		// name on WebManager, so the periodic heartbeat stops along with the flag change.
		WebManager.instance.CancelInvoke("RepeatingHeartbeat");

		return "Disconnected!";
	}

	string CommandClearSave(string[] args)
	{
		// Local PlayerPrefs are wiped in every branch, before any remote save is reset.
		PlayerPrefs.DeleteAll();

		// The remote reset goes to the first backend available: the web manager when the player is
		// both logged in and connected, otherwise RalderaConnector if logged in there. One
		// callback serves both success and failure, so "Cleared save!" prints either way.
		if(WebManager.instance.isLoggedIn && WebManager.instance.isConnected)
		{
			SaveManager.instance.NewGame(CommandClearSave_Success_Failure, CommandClearSave_Success_Failure);
			return "Clearing braneVan save...";
		}
		else if(RalderaConnector.instance.isLoggedIn)
		{
			RalderaConnector.instance.NewGame(CommandClearSave_Success_Failure, CommandClearSave_Success_Failure);
			return "Clearing Raldera save...";
		}

		// With no remote session only the local game is reset, at once and with no callbacks.
		SaveManager.instance.NewGame(null, null);

		return "Cleared save!";
	}

	void CommandClearSave_Success_Failure()
	{
		_console.AddMessage("Cleared save!");
	}
	
	string CommandShowCongressCutscene(string[] args)
	{
		// There is no null check, so this requires the cutscene view to be registered with
		// ViewManager.
		ViewManager.instance.GetView<CongressCutsceneView>().Show();
		return "Showing congress cutscene...";
	}
	
	string CommandSetDifficulty(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		GameDifficultyType difficulty = GameDifficultyType.Normal;
		try
		{
			// This Enum.Parse overload is case-sensitive, so "Hard" parses and "hard" throws, and
			// numeric strings are also accepted. The catch turns any parse error into the reply
			// instead of letting it escape the command.
			difficulty = (GameDifficultyType)System.Enum.Parse(typeof(GameDifficultyType), args[0]);
		}
		catch (System.Exception e)
		{
			return "Invalid difficulty! " + e.Message;
		}
		
		Game.instance.session.difficulty = difficulty;
		
		return "Difficulty set to " + Game.instance.session.difficulty;
	}
	
	string CommandSaveGame(string[] args)
	{
		Game.instance.SaveGame();
		return "Saving game...";
	}
	
	string CommandSetWarMeter(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		int progress = 0;
		if(!int.TryParse(args[0], out progress))
		{
			return "Invalid amount!";
		}
		
		// The value is stored without clamping; printwarinfo shows it against endWarThreshold.
		Game.instance.session.endWarProgress = progress;
		
		return "War meter set to " + progress;
	}

	string CommandEndGame(string[] args)
	{
		// An optional first argument of "true" selects the scripted perfect-game stats. No
		// argument means false, and anything bool.TryParse rejects stops the command before the
		// game ends.
		bool winHack = false;
		if(args.Length > 0)
		{
			if(!bool.TryParse(args[0], out winHack))
			{
				return "Invalid parameter!";
			}
		}

		if(winHack)
		{
			// Fills the session with the maximum approval and agenda from the general settings,
			// plus fixed counters and a fixed playtime, so the end screen has a full set of
			// values. TimeSpan(1, 33, 7).ToString() yields "01:33:07".
			GameSession session = Game.instance.session;
			Settings.General settings = SettingsManager.instance.settings.generalSettings;
			
			session.warEndTurn = 3;
			session.SetApproval(settings.maxApprovalRating, false);
			session.SetAgenda(settings.maxAgendaSupport, false);
			session.playtime = new System.TimeSpan(1, 33, 7).ToString();
			session.impactPoints = 9001;
			session.billsSignedCorrectly = 1;
			session.billsSignedIncorrectly = 2;
			session.badPoliciesVetoed = 3;
			session.lawsDelegatedCorrectly = 4;
			session.lawsDelegatedIncorrectly = 5;
			session.correctDiplomacies = 6;
			session.incorrectDiplomacies = 7;
			session.correctMilitaryActions = 8;
			session.incorrectMilitaryActions = 9;
		}

		Game.instance.EndGame();

		return "Ending game...";
	}

	string CommandInviteToCongress(string[] args)
	{
		Game.instance.ShowCongressInvitation(false);
		return "Invited! You're so cool!";
	}

	string CommandShowIntermission(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		IntermissionView.Type intermission = IntermissionView.Type.Opening;
		try
		{
			// As with difficulty, the argument must name an IntermissionView.Type member exactly.
			// The Opening default is only a placeholder, because a parse failure returns before it
			// is used.
			intermission = (IntermissionView.Type)System.Enum.Parse(typeof(IntermissionView.Type), args[0]);
		}
		catch (System.Exception e)
		{
			return "Invalid intermission! " + e.Message;
		}

		ViewManager.instance.GetView<IntermissionView>().Show(intermission);
		return "Showing intermission: " + intermission.ToString();
	}


	string CommandSetIssue(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		IssueType issue = IssueType.Deficit;
		try
		{
			issue = (IssueType)System.Enum.Parse(typeof(IssueType), args[0]);
		}
		catch (System.Exception e)
		{
			return "Invalid issue! " + e.Message;
		}

		Game.instance.session.issue = issue;
		return "Set issue to: " + issue.ToString();
	}

	string CommandQuickStart(string[] args)
	{
		// The casts require both IDs to resolve to DiplomacyTaskState entries. Delegates are set
		// first, then Diplomacy01 becomes the current task and the other three are added to the
		// queue in order.
		DiplomacyTaskState taskState1 = (DiplomacyTaskState)Game.instance.session.GetTask("Diplomacy01");
		taskState1.selectedDelegate = DiplomacyTaskState.SelectedDelegate.President;
		DiplomacyTaskState taskState2 = (DiplomacyTaskState)Game.instance.session.GetTask("Diplomacy02");
		taskState2.selectedDelegate = DiplomacyTaskState.SelectedDelegate.SecretaryOfState;
		Game.instance.session.SetCurrentTask("Diplomacy01");
		Game.instance.session.AddPlayerTask("BillKids01");
		Game.instance.session.AddPlayerTask("Military01");
		Game.instance.session.AddPlayerTask("Diplomacy02");
		return "Added tasks.";
	}

	string CommandLogin(string[] args)
	{
		if(args.Length < 2)
		{
			return "Command requires two parameters!";
		}

		// The first two words are passed on as the credentials, and any further words are ignored.
		WebManager.instance.Login(args[0], args[1], CommandLogin_Success, CommandLogin_Failure);
		return "Attempting to login...";
	}

	void CommandLogin_Success()
	{
		// The success callback hands its UI work to a coroutine, so a frame boundary can separate
		// hiding from showing.
		StartCoroutine(CommandLogin_Success_Delay());
	}

	IEnumerator CommandLogin_Success_Delay()
	{
		ViewManager.instance.HideAllViews();
		// Waiting for the end of the frame lets hiding every view finish before the title menu is
		// shown.
		yield return new WaitForEndOfFrame();
		ViewManager.instance.GetView<TitleMenuView>().Show(false);
		_console.AddMessage("Login success!");
	}

	void CommandLogin_Failure()
	{
		_console.AddMessage("Login failed!");
	}

	string CommandPrintWarInfo(string[] args)
	{
		GameSession session = Game.instance.session;
		// At war with endWarProgress 2 and a threshold of 5, the reply ends with "2/5".
		string warNationName = ContentManager.instance.GetWarNationName(session.warNationId);

		if(session.warState == WarState.Peace)
		{
			return "Currently at peace with " + warNationName + ".";
		}
		else
		{
			return "Currently at war with " + warNationName + ". Progress to end of war diplomacy: " + session.endWarProgress + "/" + SettingsManager.instance.settings.warSettings.endWarThreshold;
		}
	}

	string CommandClearQueue(string[] args)
	{
		GameSession session = Game.instance.session;
		// Both the current task and the queue are cleared, so no task stays active.
		session.SetCurrentTask(null);
		session.ClearQueue();
		return "Queue cleared!";
	}

	string CommandSetApproval(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		int amount = 0;
		if(!int.TryParse(args[0], out amount))
		{
			return "Invalid amount!";
		}

		Game.instance.session.SetApproval(amount, true);
		return "Approval rating set to " + amount;
	}

	string CommandSetAgenda(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}
		
		int amount = 0;
		if(!int.TryParse(args[0], out amount))
		{
			return "Invalid amount!";
		}
		
		Game.instance.session.SetAgenda(amount, true);
		return "Agenda support set to " + args[0];
	}

	string CommandEndTurn(string[] args)
	{
		// A duration of -1 ends the turn directly. Otherwise the timer is moved to its full
		// duration and ticked once with zero elapsed time, so the turn ends through the timer's
		// own Update.
		if(Game.instance.turnTimer.duration == -1)
		{
			Game.instance.EndTurn();
		}
		else
		{
			Game.instance.turnTimer.time = Game.instance.turnTimer.duration;
			Game.instance.turnTimer.Update(0.0f);
		}
		return "Turn ended!";
	}

	string CommandEndWar(string[] args)
	{
		// The war ends with the ID of the Diplomacy12 content, and the cast requires that entry to
		// be diplomacy content.
		DiplomacyTaskContent taskContent = (DiplomacyTaskContent)ContentManager.instance.GetTask("Diplomacy12");
		Game.instance.EndWar(taskContent.id);
		return "War ended!";
	}

	string CommandStartWar(string[] args)
	{
		bool skipAidePrompt = false;
		if(args.Length > 0)
		{
			if(!bool.TryParse(args[0], out skipAidePrompt))
			{
				return "Invalid parameter!";
			}
		}

		// "startwar true" sets the war state and turn 1 directly and bypasses Game.StartWar, which
		// the false path calls with null.
		if(skipAidePrompt)
		{
			Game.instance.session.warState = WarState.War;
			Game.instance.session.warTurn = 1;
		}
		else
		{
			Game.instance.StartWar(null);
		}

		return "War started!";
	}

	string CommandSetAvatar(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		int avatar = -1;
		if(!int.TryParse(args[0], out avatar))
		{
			return "Invalid avatar number! Use 1 through 6.";
		}

		// Values below 6 pick Female and the rest Male, so 2 gives Female and 6 gives Male. The
		// integer is cast to AvatarType without a range check.
		Game.instance.session.gender = (avatar < 6) ? GenderType.Female : GenderType.Male;
		Game.instance.session.avatar = (AvatarType)avatar;
		Game.instance.RandomizeSpeakerAndVp();
		
		PlayerControl player = ViewManager.instance.GetView<GameplayView>().player;
        // Dumb hack to force avatar update
		player.gameObject.SetActive(false);
		player.gameObject.SetActive(true); 

		return "Set avatar to " + Game.instance.session.avatar;
	}

	string CommandReloadWebConfig(string[] args)
	{
		WebManager.instance.LoadConfig(CommandReloadWebConfig_Success, CommandReloadWebConfig_Failure);
		return "Reloading web config...";
	}

	void CommandReloadWebConfig_Success()
	{
		_console.AddMessage("Successfully reloaded web config!");
	}

	void CommandReloadWebConfig_Failure()
	{
		_console.AddMessage("Failed to reload web config!");
	}

	string CommandUnqueueTask(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

        // The ID is checked against the content first, so an unknown ID is reported before any
        // queue state changes.
        BaseTaskContent taskContent = ContentManager.instance.GetTask(args[0]);

		if(taskContent == null)
		{
            return "No task found with ID '" + args[0] + "'!";
		}

		// When the task is the current one, whatever DequeuePlayerTask returns becomes current. If
		// the queue is empty, nothing is current.
		if(Game.instance.session.currentTaskId == taskContent.id)
		{
			if(Game.instance.session.playerTasks.Count == 0)
			{
				Game.instance.session.SetCurrentTask(null);
			}
			else
			{
				Game.instance.session.SetCurrentTask(Game.instance.session.DequeuePlayerTask());
			}
			return "Removed queued task '" + args[0] + "'!";
		}
		else if(Game.instance.session.playerTasks.Contains(taskContent.id))
		{
			Game.instance.session.RemovePlayerTask(taskContent.id);
			return "Removed queued task '" + args[0] + "'!";
		}

		return "That task is not currently in the player's queue!";
	}

	string CommandQueueTask(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

		BaseTaskContent taskContent = ContentManager.instance.GetTask(args[0]);
		
		if(taskContent == null)
		{
            return "No task found with ID '" + args[0] + "'!";
		}

		// Convenience for testing: pretend the player clicked President button
		if(taskContent.type == TaskType.Diplomacy)
		{
			DiplomacyTaskState taskState = (DiplomacyTaskState)Game.instance.session.GetTask(taskContent.id);
			taskState.selectedDelegate = DiplomacyTaskState.SelectedDelegate.President;
		}

		// With no current task, the new task becomes current at once. Otherwise it joins the queue
		// only when GetAvailableSlots reports room for it.
		if(Game.instance.session.currentTaskId == null)
		{
			Game.instance.session.SetCurrentTask(taskContent.id);
			return "Queued task '" + args[0] + "'!";
		}
		else if(Game.instance.session.GetAvailableSlots(taskContent.id) > 0)
		{
			Game.instance.session.AddPlayerTask(taskContent.id);
			return "Queued task '" + args[0] + "'!";
		}

		return "Task queue is full!";
	}

	string CommandAddTask(string[] args)
	{
		if(args.Length < 1)
		{
			return "Command requires one parameter!";
		}

        BaseTaskContent taskContent = ContentManager.instance.GetTask(args[0]);
		
		if(taskContent == null)
		{
            return "No task found with ID '" + args[0] + "'!";
		}
		
		// Military tasks are refused only in peace. Any other war state lets AddTaskByID run.
		if(taskContent.type == TaskType.Military && Game.instance.session.warState == WarState.Peace)
		{
			return "Cannot add military task during peacetime! Please start a war first.";
		}

		Game.instance.AddTaskByID(taskContent.id, false);

		return "Added task '" + args[0] + "'!";
	}
}
