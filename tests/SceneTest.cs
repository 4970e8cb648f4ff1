using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test runs on a freshly built scene, built and driven the way play/ does it.
/// </summary>
public abstract class SceneTest
{
	protected SceneTest(bool server = false, bool raldera = false)
	{
		// Server state is static and shared between tests, which is also why parallel runs are
		// turned off. It is started only when a test asks for it and stopped otherwise.
		if(server && !BraneVan.Server.isRunning)
		{
			// The port comes from WebConfig, so the game's web client reaches this server.
			BraneVan.Server.Start(WebPort());
		}
		else if(!server && BraneVan.Server.isRunning)
		{
			BraneVan.Server.Stop();
		}

		// The engine is reset before the scene is built, so nothing carries over from the previous
		// test.
		Engine.Reset();
		Page.ralderaEnabled = raldera;
		Program.BuildScene();
		// 3 s lets the start-up settle on the title or login view.
		Engine.Run(3f);
	}

	/// <summary>
	/// One line of input as play reads it, then 1 s of game time; returns what was printed.
	/// </summary>
	protected static string Input(string line)
	{
		StringWriter writer = new StringWriter();
		// Console.Out is restored in finally, so a throwing command doesn't swallow later output.
		TextWriter stdout = Console.Out;
		Console.SetOut(writer);
		try
		{
			Program.HandleInput(line);
			// The second of game time is run inside the capture, so output printed during it is
			// returned too.
			Engine.Run(1f);
		}
		finally
		{
			Console.SetOut(stdout);
		}
		return writer.ToString();
	}

	/// <summary>
	/// Clicks what is at the path, as play's `click`, then 1 s of game time.
	/// </summary>
	protected static void Click(string path)
	{
		// The message names the path that failed.
		Assert.True(EventSystem.Click(path), "nothing to click at " + path);
		Engine.Run(1f);
	}

	/// <summary>
	/// From the title menu: a new Normal game as the avatar, through the opening intermission, into the inauguration turn.
	/// </summary>
	protected static void StartNewGame(int avatar = 7)
	{
		Click("MidCanvas/TitleMenuView/_buttonNewGame");
		Click("FrontCanvas/GenericMessageView/_okayButton");
		Engine.Run(3f);
		Click("MidCanvas/AvatarSelectionView/Avatar" + avatar + "/_toggle");
		Click("MidCanvas/AvatarSelectionView/_buttonConfirm");
		Engine.Run(5f);
		ContinueIntermission();
	}

	/// <summary>
	/// Clicks the intermission's continue button until the intermission is over.
	/// </summary>
	protected static void ContinueIntermission()
	{
		// Capped at 20 clicks so a stuck intermission fails the assertion instead of looping
		// forever.
		for(int i = 0; i < 20 && View<IntermissionView>().gameObject.activeSelf; i++)
		{
			Click("MidCanvas/IntermissionView/_buttonContinue");
		}
		Assert.False(View<IntermissionView>().gameObject.activeSelf);
	}

	/// <summary>
	/// A new game past the inauguration (issue Education) and the Welcome intermission, into year 1, aide dismissed.
	/// Without a new game: from the current turn into the next one.
	/// </summary>
	protected static void IntoFirstYear(bool newGame = true)
	{
		if(newGame)
		{
			StartNewGame();
			DismissAide();
		}
		Input("setissue Education");
		Input("endturn");
		ContinueIntermission();
		Engine.Run(2f);
		DismissAide();
	}

	/// <summary>
	/// Clicks through the aide's messages until the aide is gone.
	/// </summary>
	protected static void DismissAide()
	{
		// Capped at 10 clicks, and asserted closed afterwards.
		for(int i = 0; i < 10 && View<AideView>().gameObject.activeSelf; i++)
		{
			Click("MidCanvas/AideView/_speechBubble/_dismissButton");
		}
		Assert.False(View<AideView>().gameObject.activeSelf);
	}

	/// <summary>
	/// Quits and starts play again: PlayerPrefs saved to and read back from the same file.
	/// </summary>
	protected static void Restart()
	{
		// The prefs are saved and their file set again after the reset, so the restarted game
		// reads the same save.
		string prefsFile = PlayerPrefs.filePath;
		PlayerPrefs.Save();
		Engine.Reset();
		PlayerPrefs.filePath = prefsFile;
		Program.BuildScene();
		Engine.Run(3f);
	}

	protected static string Look()
	{
		return EventSystem.Look();
	}

	protected static T View<T>() where T : BaseView
	{
		return ViewManager.instance.GetView<T>();
	}

	/// <summary>
	/// What the braneVan server stand-in holds for the user.
	/// </summary>
	protected static SimpleJSON.JSONNode ServerUser(string user)
	{
		using(System.Net.Http.HttpClient client = new System.Net.Http.HttpClient())
		{
			// .Result blocks until the server answers.
			return SimpleJSON.JSONNode.Parse(client.GetStringAsync("http://127.0.0.1:" + BraneVan.Server.port + "/users/" + user).Result);
		}
	}

	private static int WebPort()
	{
		string config = Resources.Load<TextAsset>("WebConfig").text;
		// Only the port of the configured url is used; the host is ignored.
		return new Uri(SimpleJSON.JSONNode.Parse(config)["url"].Value).Port;
	}
}
