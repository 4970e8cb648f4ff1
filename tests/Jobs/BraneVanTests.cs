/*
 * Runs the game against a server and checks what reaches it: play statistics sent after a
 * delegated law, and the heartbeat with its disconnection and reconnection screens. ServerUser
 * reads a user's record from the server as JSON. mockdisconnection and mockconnection switch the
 * connection off and on, and the DisconnectionView's buttons either retry or give up and log out.
 */
using SimpleJSON;
using UnityEngine;
using Xunit;

public class BraneVanTests : SceneTest
{
	private const string DISCONNECTION = "FrontCanvas/DisconnectionView/";

	/// <summary>
	/// xUnit builds a new instance for each test, so every test logs in, clears the saved game and
	/// starts a new game.
	/// </summary>
	public BraneVanTests() : base(server: true)
	{
		Input("login alice secret");
		Input("clearsave");
		StartNewGame();
	}

	[Fact]
	public void StatsReachTheServer()
	{
		DismissAide();
		// Entering the Capitol at the start opens the agenda choice; Education becomes the focus
		// issue checked below.
		Click("BackCanvas/GameplayView/_buildings/capitol/_pointerListeners");
		Engine.Run(8f);
		Click("MidCanvas/AgendaSelectionView/_agendaMount/Education/_pointerListeners");
		Click("MidCanvas/AgendaSelectionView/_buttonConfirm");
		Engine.Run(5f);
		ContinueIntermission();
		Engine.Run(5f);
		DismissAide();

		// With BillKids01 queued, the education building's task is delegated; the test expects one
		// correct delegation and no wrong ones.
		Input("queuetask BillKids01");
		Click("BackCanvas/GameplayView/_buildings/education/_pointerListeners");
		Engine.Run(8f);
		Click("MidCanvas/DelegationView/_content/buttonDelegate");
		Engine.Run(5f);
		Click("MidCanvas/DelegationView/_delegationComplete/buttonLeave");
		Engine.Run(5f);
		Click("MidCanvas/DelegationView/_content/buttonLeave");
		Engine.Run(5f);

		JSONNode stats = ServerUser("alice")["stats"];
		Assert.Equal("Education", stats["Focus Issue"].Value);
		// The server keeps these counts as strings, so they are compared as text.
		Assert.Equal("1", stats["Laws Delegated Correctly"].Value);
		Assert.Equal("0", stats["Laws Delegated Incorrectly"].Value);
	}

	[Fact]
	public void HeartbeatAndDisconnection()
	{
		// The manual heartbeat plus one timed heartbeat within the 30 seconds raise the server's
		// count by exactly 2.
		int heartbeats = ServerUser("alice")["heartbeats"].AsInt;
		Assert.Contains("Heartbeat success!", Input("heartbeat"));
		Engine.Run(30f);
		Assert.Equal(heartbeats + 2, ServerUser("alice")["heartbeats"].AsInt);

		Assert.Contains("Disconnected!", Input("mockdisconnection"));
		Assert.Contains("Heartbeat failure!", Input("heartbeat"));
		Assert.Contains(DISCONNECTION + "_textMessage: \"Uh oh! You've been disconnected from the server!\"", Look());
		// While disconnected, the save command is refused with its own reply.
		Assert.Contains("saves/put: not connected!", Input("savegame"));

		// Retrying while still disconnected shows the reconnecting text, then the failure text
		// after three seconds.
		Click(DISCONNECTION + "_buttonConfirm");
		Assert.Contains(DISCONNECTION + "_attempting: \"Reconnecting...\"", Look());
		Engine.Run(3f);
		Assert.Contains(DISCONNECTION + "_reconnectFail: \"Still no connection to the server.\"", Look());

		// Once the connection is back, a retry closes the view within three seconds.
		Input("mockconnection");
		Click(DISCONNECTION + "_buttonConfirm");
		Engine.Run(3f);
		Assert.False(View<DisconnectionView>().gameObject.activeSelf);

		Input("mockdisconnection");
		Input("heartbeat");
		// Cancelling gives up: the view closes, the user is logged out, and the stored display
		// name reads as empty.
		Click(DISCONNECTION + "_buttonCancel");
		Assert.False(View<DisconnectionView>().gameObject.activeSelf);
		Assert.False(WebManager.instance.isLoggedIn);
		Assert.Equal("", PlayerPrefs.GetString(WebManager.instance.displayNameKey));
	}
}
