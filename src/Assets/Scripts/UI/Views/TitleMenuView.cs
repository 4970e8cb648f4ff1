/*
 * Runs the title screen. Buttons are wired once in Awake. Show(bool) decides whether the resume
 * button appears, from a web save check when logged in or from the local save flag otherwise, then
 * either plays a splash or brings the menu in at once. The resume and new-game flows animate the
 * menu out, show the loading view after timed waits, then call SaveManager. On success they hand
 * off to gameplay or avatar selection; on failure they show a disconnection popup whose retry
 * repeats the request and whose logout re-shows the menu.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Filament.Util;

public class TitleMenuView : BaseView
{
	[SerializeField]
	private ParticleSystem _particles;

	[SerializeField]
	private Animator _animator;

	[SerializeField]
	private Animator _animatorEagle;

	[SerializeField]
	private Button _buttonEagle;

	[SerializeField]
	private Button _buttonNewGame;

	[SerializeField]
	private Button _buttonResume;

	[SerializeField]
	private Button _buttonCredits;

	[SerializeField]
	private Animator _branevanAnimator;

	[SerializeField]
	private Transform _branevanSplash;

	[SerializeField]
	private Button _branevanSplashButton;

	/// <summary>
	/// Set by NewGame_Normal or NewGame_Hard and read only in NewGame_Success, so it carries the
	/// choice across the asynchronous SaveManager.NewGame call.
	/// </summary>
	private GameDifficultyType _selectedDifficulty;

	/// <summary>
	/// Listeners are added here, not in Show, so repeated Show calls (after credits or logout) add
	/// no duplicate handlers.
	/// </summary>
	private void Awake()
	{ 
		_buttonNewGame.onClick.AddListener(HandleNewGameClick);
		_buttonResume.onClick.AddListener(HandleResumeClick);
		_buttonCredits.onClick.AddListener(HandleCreditsClick);
		_branevanSplashButton.onClick.AddListener(HandleSkipSplash);
		_buttonEagle.onClick.AddListener(HandlePokeEagle);
	}

	public void Show(bool showSplash)
	{
		// If the base Show returns false, none of the setup below runs.
		if (!Show())
		{
			return;
		}

		// Alow player to resume a game only if exists
		_buttonResume.gameObject.SetActive(false);

		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.CheckForSaves(Civics_GetSaves_Success, Civics_GetSaves_Failure);
		} else {
			_buttonResume.gameObject.SetActive(SaveManager.instance.hasSave);
		}

		Game.instance.PlayMusic(Game.MusicType.Intro);

		_branevanSplash.gameObject.SetActive(false);

		// With a splash, "On" stays false until HandleSplashComplete or HandleSkipSplash runs the
		// same three entry steps as the else branch.
		if (showSplash)
		{
			ShowSplash();
			_animator.SetBool("On", false);
		}
		else
		{
			_animator.SetBool("On", true);
			Game.instance.PlaySFX("title_screen_enter");
		}		
	}

	private void Civics_GetSaves_Success()
	{
		// Alow player to resume a game only if exists
		_buttonResume.gameObject.SetActive(SaveManager.instance.hasSave);
	}

	private void Civics_GetSaves_Failure()
	{

	}

	private void Raldera_GetSaves_Success()
	{
		// Alow player to resume a game only if exists
		_buttonResume.gameObject.SetActive(SaveManager.instance.hasSave);
	}

	private void HandlePokeEagle()
	{
		_animatorEagle.SetTrigger("Poke");
		_particles.Play();
	}

	private void HandleSplashComplete(StateListener listener)
	{
		// Unsubscribing here stops a later ShowSplash from stacking a second call.
		listener.onStateEnd-= HandleSplashComplete;

		_branevanSplash.gameObject.SetActive(false);
		_animator.SetBool("On", true);
		Game.instance.PlaySFX("title_screen_enter");
	}

	private void HandleSkipSplash()
	{
		// Removing the handler on skip keeps the splash's later completion from replaying the
		// entry animation and sound.
		StateListener.Find(_branevanAnimator, "Complete").onStateEnd -= HandleSplashComplete;

		_branevanSplash.gameObject.SetActive(false);
		_animator.SetBool("On", true);
		Game.instance.PlaySFX("title_screen_enter");
		
	}

	private void ShowSplash()
	{
		_branevanSplash.gameObject.SetActive(true);
		StateListener.Find(_branevanAnimator, "Complete").onStateEnd += HandleSplashComplete;
	}

	private void HandleCreditsClick()
	{
		Hide();

		var creditsView = ViewManager.instance.GetView<CreditsView>();
		// Subscribed before Show; HandleCreditsHidden removes itself, so each credits visit leaves
		// no handler behind.
		creditsView.onHide += HandleCreditsHidden;
		creditsView.Show();
	}

	private void HandleCreditsHidden(BaseView view)
	{
		view.onHide -= HandleCreditsHidden;
		// Passing false skips the splash when returning from credits.
		Show(false);
	}

	private void HandleResumeClick()
	{
		// Started on Game.instance, so the coroutine belongs to that object rather than to this
		// view.
		Game.instance.StartCoroutine(HandleResumeClick_CR());
	}

	private IEnumerator HandleResumeClick_CR()
	{
		_animator.SetBool("On", false);
		Game.instance.PlaySFX("title_screen_exit");
		// One second for the exit animation, then the loading view, then another second before
		// loading: about two seconds in all.
		yield return new WaitForSeconds(1);
		ViewManager.instance.GetView<LoadingView>().Show();
		yield return new WaitForSeconds(1);
		SaveManager.instance.LoadGame(ResumeGame_Success, ResumeGame_Failure);
	}


	private void ResumeGame_Success()
	{
		Hide();

		Game.instance.LoadGameplayViews(ResumeGame_Success_HandleViewsLoaded);
	}

	private void ResumeGame_Success_HandleViewsLoaded()
	{
		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.StartHeartbeat();
		}

		ViewManager.instance.GetView<LoadingView>().Hide();

		var gameSession = Game.instance.session;
		// Resumes at the turn and turn time stored in the loaded session.
		Game.instance.ResumeTurn(gameSession.currentTurn, gameSession.turnTime);
	}

	public void ResumeGame_Failure()
	{
		ViewManager.instance.GetView<LoadingView>().Hide();
		ViewManager.instance.GetView<DisconnectionView>().Show(ResumeGame_Confirm,
														ResumeGame_Cancel,
														"RETRY CONNECTION",
														"LOGOUT",
														"Uh oh! You've been disconnected from the server so we can't resume your game.");
	}
	
	private void ResumeGame_Confirm()
	{
		// Waits a frame, shows loading, then reruns HandleResumeClick, which replays the exit
		// animation and both one-second waits.
		StartCoroutine (ShowDisconnectionPopup_Confirm_CR());
	}

	private IEnumerator ShowDisconnectionPopup_Confirm_CR()
	{
		yield return new WaitForEndOfFrame ();
		
		ViewManager.instance.GetView<LoadingView>().Show();
	
		HandleResumeClick();
	}
	
	private void ResumeGame_Cancel()
	{
		Game.instance.StartCoroutine(ResumeGame_Cancel_CR());
	}
	
	private IEnumerator ResumeGame_Cancel_CR()
	{
		WebManager.instance.Logout();
		Hide();

		yield return new WaitForEndOfFrame ();

		// Show(false) repeats the save check and brings the menu straight in without a splash.
		Show(false);
		ViewManager.instance.GetView<LoadingView>().Hide();
	}

	private void HandleNewGameClick()
	{
		// Only an existing save needs confirmation; the null callback makes CANCEL just close the
		// dialog.
		if (SaveManager.instance.hasSave)
		{
			ViewManager.instance.GetView<GenericMessageView>().Show("Start New Game", "Starting a new game will erase your progress. Continue?", "CANCEL", "NEW GAME", null, NewGame_Confirm);
		} else {
			StartCoroutine (NewGame_Confirm_CR());
		}
	}

	private void NewGame_Confirm()
	{
		StartCoroutine (NewGame_Confirm_CR());
	}

	private IEnumerator NewGame_Confirm_CR()
	{
		// Waits until the end of the frame before reusing GenericMessageView for the next prompt.
		yield return new WaitForEndOfFrame ();
		
		// The left button "NORMAL" maps to NewGame_Normal, and the right button "FAST" maps to
		// NewGame_Hard, which stores GameDifficultyType.Fast.
		ViewManager.instance.GetView<GenericMessageView>().Show("Choose a Difficulty", "'Normal' mode has a moderate pace.\n\n'Fast' has a quicker, more challenging pace.", "NORMAL", "FAST", NewGame_Normal, NewGame_Hard, true);
	}

	private void NewGame_Normal()
	{
		_selectedDifficulty = GameDifficultyType.Normal;
		StartCoroutine(NewGame_Request_CR());
	}

	private void NewGame_Hard()
	{
		_selectedDifficulty = GameDifficultyType.Fast;
		StartCoroutine(NewGame_Request_CR());
	}

	private IEnumerator NewGame_Request_CR()
	{
		_animator.SetBool("On", false);
		Game.instance.PlaySFX("title_screen_exit");
		yield return new WaitForSeconds(1);
		ViewManager.instance.GetView<LoadingView>().Show();
		yield return new WaitForSeconds(1);
		NewGame_Request();
	}

	private void NewGame_Request()
	{
		SaveManager.instance.NewGame(NewGame_Success, NewGame_Failure);
	}

	private void NewGame_Success()
	{
		Hide();

		// Difficulty is applied only after NewGame succeeds and the session exists.
		Game.instance.session.difficulty = _selectedDifficulty;

		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.StartHeartbeat();
		}

		ViewManager.instance.GetView<LoadingView>().Hide();
		ViewManager.instance.GetView<AvatarSelectionView>().Show();
	}

	private void NewGame_Failure()
	{
		ViewManager.instance.GetView<LoadingView>().Hide();
		ViewManager.instance.GetView<DisconnectionView>().Show(NewGame_Reconnect,
															NewGame_Cancel,
															"RETRY CONNECTION",
															"LOGOUT",
															"Uh oh! You've been disconnected from the server!");
	}

	private void NewGame_Reconnect()
	{
		StartCoroutine(NewGame_Reconnect_CR());
	}

	private IEnumerator NewGame_Reconnect_CR()
	{
		// The retry skips the exit animation and sound and only waits one second before requesting
		// again.
		yield return new WaitForEndOfFrame();
		ViewManager.instance.GetView<LoadingView>().Show();
		yield return new WaitForSeconds(1);
		NewGame_Request();
	}

	private void NewGame_Cancel()
	{
		Game.instance.StartCoroutine(NewGame_Cancel_CR());
	}

	private IEnumerator NewGame_Cancel_CR()
	{
		// Same logout-and-reshow sequence as ResumeGame_Cancel_CR.
		WebManager.instance.Logout();
		Hide();

		yield return new WaitForEndOfFrame();

		Show(false);
		ViewManager.instance.GetView<LoadingView>().Hide();
	}
}
