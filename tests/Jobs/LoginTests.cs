/*
 * Exercises the login view against the test server the base starts with server: true: the startup
 * screen, signing in through the mobile form, refused sign-ins, the desktop links and a remembered
 * user across restarts. SignIn opens the form's second state, checks that its user field is
 * active, types both fields and presses continue. xUnit builds a new instance for each test, so
 * each test gets its own PlayerPrefs file in the temp directory, named with a new GUID, and
 * Dispose deletes it afterwards.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LoginTests : SceneTest, IDisposable
{
	private const string MOBILE = "MidCanvas/LoginView/_mobileLogin/";

	private readonly string _prefsFile = Path.Combine(Path.GetTempPath(), "LoginTests-" + Guid.NewGuid() + ".json");

	public LoginTests() : base(server: true)
	{
	}

	public void Dispose()
	{
		// File.Delete does nothing when the file was never written, as in tests that leave
		// PlayerPrefs.filePath alone.
		File.Delete(_prefsFile);
	}

	[Fact]
	public void StartWithServerEndsOnLoginView()
	{
		Assert.True(WebManager.instance.isConnected);
		Assert.True(View<LoginView>().gameObject.activeSelf);
		Assert.False(View<TitleMenuView>().gameObject.activeSelf);
		Assert.False(View<LoadingView>().gameObject.activeSelf);
		Assert.Contains(MOBILE + "state1/buttonLogin [button]", Look());
	}

	[Fact]
	public void SignInToBraneVan()
	{
		SignIn("alice", "secret");

		Assert.True(WebManager.instance.isLoggedIn);
		Assert.False(View<LoginView>().gameObject.activeSelf);
		Assert.Contains("MidCanvas/TitleMenuView/_buttonNewGame [button]", Look());
	}

	[Fact]
	public void RefusedSignInsSayWhy()
	{
		SignIn("alice", "wrong");
		Assert.Contains(MOBILE + "state2/errorMessage: \"Wrong user name or password.\"", Look());
		Assert.False(WebManager.instance.isLoggedIn);

		Click(MOBILE + "state2/buttonCancel");
		SignIn("bob", "secret");
		// An unverified account gets its own message and no error line.
		Assert.Contains(MOBILE + "state2/unverifiedMessage: \"Please verify your braneVan account by email first.\"", Look());
		Assert.DoesNotContain("errorMessage", Look());
		Assert.False(WebManager.instance.isLoggedIn);
		Assert.True(View<LoginView>().gameObject.activeSelf);

		// The console login reports the same refusal.
		Assert.Contains("Login failed!", Input("login alice wrong"));
		Assert.False(WebManager.instance.isLoggedIn);
	}

	[Fact]
	public void DesktopLinksAndNoThanks()
	{
		// LoginView.Show hides the desktop links (the mobile build); their actions are pressed as the buttons would.
		Assert.DoesNotContain("_desktopLogin", Look());
		View<LoginView>().transform.Find("_desktopLogin/container/buttonLogin").GetComponent<Button>().onClick.Invoke();
		View<LoginView>().transform.Find("_desktopLogin/container/buttonRegister").GetComponent<Button>().onClick.Invoke();
		Assert.Contains("goToLogin \"\"", Page.calls);
		Assert.Contains("goToRegister \"\"", Page.calls);

		Click(MOBILE + "state1/buttonNoThanks");
		Assert.True(View<TitleMenuView>().gameObject.activeSelf);
		Assert.False(View<LoginView>().gameObject.activeSelf);
		Assert.False(WebManager.instance.isLoggedIn);
	}

	[Fact]
	public void RememberedUserContinuesOrLogsOutAfterRestart()
	{
		// Pointing PlayerPrefs at this test's file lets the login be remembered across Restart
		// within the test.
		PlayerPrefs.filePath = _prefsFile;
		Assert.Contains("Login success!", Input("login alice secret"));

		// First restart: accepting the prompt keeps the user signed in.
		Restart();
		Assert.Contains("FrontCanvas/GenericMessageView/_content: \"Alice Example is already logged in. Continue as Alice Example?\"", Look());
		Click("FrontCanvas/GenericMessageView/_yesButton");
		Assert.True(WebManager.instance.isLoggedIn);
		Assert.True(View<TitleMenuView>().gameObject.activeSelf);

		// Second restart: declining signs out and returns to the login view.
		Restart();
		Click("FrontCanvas/GenericMessageView/_noButton");
		Assert.False(WebManager.instance.isLoggedIn);
		Assert.True(View<LoginView>().gameObject.activeSelf);

		// Third restart: after the logout no user is remembered, so no prompt appears.
		Restart();
		Assert.True(View<LoginView>().gameObject.activeSelf);
		Assert.False(View<GenericMessageView>().gameObject.activeSelf);
	}

	private static void SignIn(string user, string pass)
	{
		Click(MOBILE + "state1/buttonLogin");
		Assert.Contains(MOBILE + "state2/userField [input]", Look());
		// EventSystem.Type returns true when the text reached the field.
		Assert.True(EventSystem.Type(MOBILE + "state2/userField", user));
		Assert.True(EventSystem.Type(MOBILE + "state2/passField", pass));
		Click(MOBILE + "state2/buttonContinue");
	}
}
