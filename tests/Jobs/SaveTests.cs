/*
 * Checks saving and resuming across restarts against a server, and how New Game and Resume behave
 * when the connection is mocked as lost. Each test instance points PlayerPrefs at its own
 * temporary file, which Dispose deletes, so a save stays within its own test. SaveAndResume runs
 * once per store value. It reaches the title menu in that store's way through ToTitleMenu and
 * starts a game through NewGame. It records the turn, the current task and the queue before
 * Restart, then resumes and compares them, together with the avatar and the queue's slots.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : SceneTest, IDisposable
{
	private const string TITLE = "MidCanvas/TitleMenuView/";
	private const string MESSAGE = "FrontCanvas/GenericMessageView/";

	/// <summary>
	/// The GUID makes each instance's file name distinct, and xUnit creates a new instance per
	/// test.
	/// </summary>
	private readonly string _prefsFile = Path.Combine(Path.GetTempPath(), "SaveTests-" + Guid.NewGuid() + ".json");

	public SaveTests() : base(server: true)
	{
	}

	public void Dispose()
	{
		// Runs after each test; File.Delete does nothing if no save was ever written to the file.
		File.Delete(_prefsFile);
	}

	[Theory]
	[InlineData("local")]
	[InlineData("braneVan")]
	[InlineData("raldera")]
	public void SaveAndResume(string store)
	{
		// Set before any save, so that the resume after Restart reads back the same file.
		PlayerPrefs.filePath = _prefsFile;
		if(store == "raldera")
		{
			Page.ralderaEnabled = true;
			Restart();
		}
		ToTitleMenu(store);
		NewGame();
		Input("quickstart");
		Assert.Contains("Saving game...", Input("savegame"));

		GameSession session = Game.instance.session;
		// Joined into one string so that a single Equal checks the turn, the current task and the
		// queue order together.
		string saved = session.currentTurn + " " + session.currentTaskId + " " + string.Join(",", session.playerTasks);

		Restart();
		ToTitleMenu(store);
		// Only the braneVan run is logged in to WebManager and only the raldera run to
		// RalderaConnector; the local run is logged in to neither.
		Assert.Equal(store == "braneVan", WebManager.instance.isLoggedIn);
		Assert.Equal(store == "raldera", RalderaConnector.instance.isLoggedIn);
		Assert.Contains(TITLE + "_buttonResume [button]", Look());
		Click(TITLE + "_buttonResume");
		Engine.Run(3f);

		session = Game.instance.session;
		Assert.Equal(saved, session.currentTurn + " " + session.currentTaskId + " " + string.Join(",", session.playerTasks));
		Assert.Equal(7, (int)session.avatar);
		string look = Look();
		TaskQueueControl queue = UnityEngine.Object.FindObjectsOfType<TaskQueueControl>()[0];
		for(int i = 0; i < session.playerTasks.Count; i++)
		{
			// Each queued task must sit in the slot equal to its index in playerTasks.
			Assert.Equal(i, queue.GetSlot(session.playerTasks[i]));
		}
		Assert.Contains("_currentTaskControl/_buttonPreview [button]", look);
		Assert.Equal(session.playerTasks.Count, look.Split('\n').Count(x => x.Contains("QueuedTaskControl") && x.EndsWith("[button]")));
	}

	[Fact]
	public void FailedNewGameRetries()
	{
		Input("login alice secret");
		// With the save cleared, New Game goes straight to the difficulty choice, where the okay
		// button picks Normal; the mocked disconnection makes starting fail.
		Input("clearsave");
		Input("mockdisconnection");

		Click(TITLE + "_buttonNewGame");
		Click(MESSAGE + "_okayButton");
		Engine.Run(2f);
		Assert.Contains("FrontCanvas/DisconnectionView/_textMessage: \"Uh oh! You've been disconnected from the server!\"", Look());

		Click("FrontCanvas/DisconnectionView/_buttonConfirm");
		Engine.Run(1f);
		// Confirming while still disconnected keeps the view open; after mockconnection the same
		// button lets the new game continue to avatar selection.
		Assert.True(View<DisconnectionView>().gameObject.activeSelf);

		Input("mockconnection");
		Click("FrontCanvas/DisconnectionView/_buttonConfirm");
		Engine.Run(1f);
		Assert.False(View<DisconnectionView>().gameObject.activeSelf);
		Assert.True(View<AvatarSelectionView>().gameObject.activeSelf);
	}

	[Fact]
	public void FailedResumeLogsOut()
	{
		PlayerPrefs.filePath = _prefsFile;
		ToTitleMenu("braneVan");
		NewGame();
		Restart();
		ToTitleMenu("braneVan");
		Input("mockdisconnection");

		Click(TITLE + "_buttonResume");
		Engine.Run(2f);
		Assert.Contains("_textMessage: \"Uh oh! You've been disconnected from the server so we can't resume your game.\"", Look());
		Click("FrontCanvas/DisconnectionView/_buttonConfirm");
		Engine.Run(2f);
		Assert.True(View<DisconnectionView>().gameObject.activeSelf);

		// Cancel logs out of WebManager and returns to a title menu that no longer offers Resume.
		Click("FrontCanvas/DisconnectionView/_buttonCancel");
		Assert.False(WebManager.instance.isLoggedIn);
		Assert.False(View<DisconnectionView>().gameObject.activeSelf);
		Assert.True(View<TitleMenuView>().gameObject.activeSelf);
		Assert.DoesNotContain(TITLE + "_buttonResume", Look());
	}

	/// <summary>
	/// From the start to the title menu in the store's way: signed in to braneVan, or not (the page may sign in).
	/// </summary>
	private static void ToTitleMenu(string store)
	{
		// Stores other than braneVan decline the mobile login. braneVan confirms the sign-in
		// message if the page shows one, and otherwise signs in by console.
		if(store != "braneVan")
		{
			Click("MidCanvas/LoginView/_mobileLogin/state1/buttonNoThanks");
		}
		else if(View<GenericMessageView>().gameObject.activeSelf)
		{
			Click(MESSAGE + "_yesButton");
		}
		else
		{
			Input("login alice secret");
		}
	}

	/// <summary>
	/// A new Normal game from the title menu (over the save a store may hold), into the inauguration turn.
	/// </summary>
	private static void NewGame()
	{
		// Over a save, New Game first asks to overwrite (yes), then for the difficulty (okay,
		// Normal), then avatar 7 is chosen, and the intermission leads into the inauguration.
		if(SaveManager.instance.hasSave)
		{
			Click(TITLE + "_buttonNewGame");
			Click(MESSAGE + "_yesButton");
			Click(MESSAGE + "_okayButton");
			Engine.Run(3f);
			Click("MidCanvas/AvatarSelectionView/Avatar7/_toggle");
			Click("MidCanvas/AvatarSelectionView/_buttonConfirm");
			Engine.Run(5f);
			ContinueIntermission();
			return;
		}
		StartNewGame();
	}
}
