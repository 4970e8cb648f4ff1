/*
 * Drives startup as a chain of callbacks. Start prepares the device settings and loads the
 * front-canvas views. When those are ready, the loading view is shown, music is preloaded and
 * content is loaded. Then the mid-canvas views load, then the config loads, then the session is
 * reset and a server connection is attempted. The connect handler hides the loading view and
 * chooses between the title menu, the login view and an already-logged-in prompt. Separately, a
 * repeating analytics keep-alive event is sent for as long as this component runs.
 */
using UnityEngine;
using System;

/// <summary>
/// Loads content and views, connects to the server and shows the first menu.
/// </summary>
public class Startup : MonoBehaviour
{
	#region Hooks

	private void Start()
	{
		// Optimize turns the isHD value set in Optimizer.Awake into a deviceType. Until it runs,
		// deviceType holds its default of Low, so any TextureSwitcher whose Start runs before this
		// line keeps its SD sprite.
		Optimizer.instance.Optimize();
		Input.multiTouchEnabled = false;

		// Load the loading view first.
		ViewManager.instance.LoadViews<Type>(HandleLoadingViewLoaded, "FrontCanvas", new Type[] { typeof(DisconnectionView), typeof(GenericMessageView), typeof(LoadingView) });

		// InvokeRepeating finds the method by its name string, so renaming GoogleKeepAlive would
		// stop the calls without a compile error. With a delay of 0, the first keep-alive is sent
		// right away.
		InvokeRepeating("GoogleKeepAlive", 0f, Game.instance.googleKeepAliveInterval);
	}

	#endregion

	#region Handlers

	private void GoogleKeepAlive()
	{
		Game.instance.googleAnalytics.LogEvent(new EventHitBuilder().SetEventCategory("KeepAlive").SetEventAction("KeepAlive"));
		Game.instance.googleAnalytics.DispatchHits();
	}

	private void HandleLoadingViewLoaded()
	{
		ViewManager.instance.GetView<LoadingView>().Show();

		// Preload the music.
		Filament.Audio.SoundManager.configuration.directory = "Sounds/";
		foreach(string musicName in Game.instance.MUSIC_NAMES)
		{
			Filament.Audio.SoundManager.PreLoadAsync(musicName);
		}

		Debug.Log("Loading content...");
		ContentManager.instance.LoadData(HandleContentLoaded);
	}

	private void HandleContentLoaded()
	{
		Debug.Log("Loading views...");
		ViewManager.instance.LoadViews<Type>(HandleViewsLoaded, "MidCanvas", new Type[] { typeof(LoginView), typeof(TitleMenuView), typeof(CreditsView), typeof(AvatarSelectionView) });
	}

	private void HandleViewsLoaded()
	{
		WebManager.instance.LoadConfig(LoadConfig_Success, LoadConfig_Failure);
	}

	private void LoadConfig_Success()
	{
		Debug.Log("Starting game...");
		Game.instance.session.Reset();
		// The same handler receives both outcomes, and it decides what to show by checking
		// isConnected.
		WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
	}

	private void LoadConfig_Failure()
	{
		// On failure, only an error is logged. The loading view stays visible and no later startup
		// step runs.
		Debug.LogError("Failed to load config!");
	}

	private void Connect_Success_Failure()
	{
		ViewManager.instance.GetView<LoadingView>().Hide();

		if(WebManager.instance.isConnected)
		{
			if(WebManager.instance.isLoggedIn)
			{
				// Ask whether to continue as the user that is already logged in.
				string displayName = PlayerPrefs.GetString(WebManager.instance.displayNameKey);
				GenericMessageView view = ViewManager.instance.GetView<GenericMessageView>();
				// The LOGOUT button is paired with LoggedIn_Cancel and the CONTINUE button with
				// LoggedIn_Confirm, so the order of labels and callbacks must stay matched.
				view.Show("Already Logged In", displayName + " is already logged in. Continue as " + displayName + "?", "LOGOUT", "CONTINUE", LoggedIn_Cancel, LoggedIn_Confirm, false);
			}
			else
			{
				ViewManager.instance.GetView<LoginView>().Show();
			}
		}
		else
		{
			ViewManager.instance.GetView<TitleMenuView>().Show(true);
		}
	}

	private void LoggedIn_Confirm()
	{
		WebManager.instance.RegisterStats(RegisterStats_Success_Failure, RegisterStats_Success_Failure);
	}

	private void LoggedIn_Cancel()
	{
		WebManager.instance.Logout();
		// After logging out, the code connects again and re-enters Connect_Success_Failure, so the
		// screen to show is chosen afresh.
		WebManager.instance.Connect(Connect_Success_Failure, Connect_Success_Failure);
	}

	private void RegisterStats_Success_Failure()
	{
		// The title menu is shown whether or not the stats registration succeeded.
		ViewManager.instance.GetView<TitleMenuView>().Show(true);
	}

	#endregion
}
