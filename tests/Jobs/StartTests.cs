using System;
using UnityEngine;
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
	public void StartWithServerEndsOnLoginView()
	{
		StartWithServer();

		Assert.True(WebManager.instance.isConnected);
		Assert.True(View<LoginView>().gameObject.activeSelf);
		Assert.False(View<TitleMenuView>().gameObject.activeSelf);
		Assert.False(View<LoadingView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/LoginView/_mobileLogin/buttonLogin [button]", Look());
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

	private static void StartWithServer()
	{
		string config = Resources.Load<TextAsset>("WebConfig").text;
		BraneVan.Server.Start(new Uri(SimpleJSON.JSONNode.Parse(config)["url"].Value).Port);
		Engine.Reset();
		Program.BuildScene();
		Engine.Run(3f);
	}
}
