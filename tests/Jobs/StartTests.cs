/*
 * Checks a start without a server: the game stops on the title menu with New Game clickable,
 * sign-in and heartbeat both report failure, and the failed heartbeat does not open the
 * disconnection view.
 */
using Xunit;

public class StartTests : SceneTest
{
	[Fact]
	public void StartWithoutServerEndsOnTitleMenu()
	{
		Assert.True(View<TitleMenuView>().gameObject.activeSelf);
		Assert.False(View<LoadingView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/TitleMenuView/_buttonNewGame [button]", Look());
	}

	[Fact]
	public void WithoutServerSignInAndHeartbeatFail()
	{
		Assert.False(WebManager.instance.isConnected);
		Assert.Contains("Login failed!", Input("login alice secret"));
		Assert.False(WebManager.instance.isLoggedIn);
		Assert.Contains("Heartbeat failure!", Input("heartbeat"));
		Assert.False(View<DisconnectionView>().gameObject.activeSelf);
	}
}
