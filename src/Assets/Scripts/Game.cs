/*
 * Runs one game session as a scene-wide singleton that owns the GameSession, a per-turn timer,
 * music playback and the chain of views between turns. A turn begins in StartTurn, or in
 * ResumeTurn when a save is loaded. Either one reads that turn's settings, sets building
 * availability and HUD options, and starts the timer; StartTurn also loads the turn's scheduled
 * events into the session. On each timer update, due events fire through ExecuteEvent, which adds
 * tasks, starts a war or opens a Congress invitation. When the timer completes, EndTurn expires
 * unfinished non-bill tasks with an approval penalty and shows an intermission; hiding the
 * intermission calls NextTurn. Most steps chain through one-shot onHide or onComplete handlers
 * that unsubscribe themselves before they continue.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using Filament.Localization;
using Filament.Audio;
using Filament;

public class Game : MonoBehaviour
{
	/// <summary>
	/// Sentinel content id meaning "pick a random task of the event's type". LoadScheduledEvents
	/// stores it in place of a null or empty contentId, and ExecuteEvent compares against it to
	/// choose between AddRandomTask and AddTaskByID.
	/// </summary>
	public static readonly string RANDOM_ID = "%%RANDOM%%";
	[SerializeField] private GoogleAnalyticsV4 _googleAnalytics;
	[SerializeField] private int _googleKeepAliveInterval;
	
	public GoogleAnalyticsV4 googleAnalytics { get { return _googleAnalytics; } }
	public int googleKeepAliveInterval { get { return _googleKeepAliveInterval; } }
	/// <summary>
	/// Assigned in Awake, so other scripts can reach the running game only after this component has
	/// awoken.
	/// </summary>
	public static Game instance { get; private set; }
	public GameSession session { get; set; }
	/// <summary>
	/// Set when a fade begins rather than when it finishes, so during a fade it holds the
	/// destination volume and not the current channel volume.
	/// </summary>
	public float targetMusicVolume { get; private set; }
	public Utils.Timer turnTimer { get; private set; }
	/// <summary>
	/// True only between the end of StartTurn or ResumeTurn and the first line of EndTurn.
	/// </summary>
	public bool isTurnActive { get; private set; }
	
	/// <summary>
	/// True when the current task or any queued player task is diplomacy content flagged endWar.
	/// AddRandomTask reads it so that a second end-war diplomacy task is not offered while one is
	/// already held.
	/// </summary>
	public bool hasEndWarDiplomacy
	{
		get
		{
			if(session.currentTaskId != null)
			{
				BaseTaskContent content = ContentManager.instance.GetTask(session.currentTaskId);
				if(content.type == TaskType.Diplomacy && (content as DiplomacyTaskContent).endWar)
				{
					return true;
				}
			}
			
			// The as-cast turns non-diplomacy content into null, so bills and military tasks in
			// the queue are skipped without a type check.
			foreach(string taskId in session.playerTasks)
			{
				DiplomacyTaskContent content = ContentManager.instance.GetTask(taskId) as DiplomacyTaskContent;
				if(content != null && content.endWar)
				{
					return true;
				}
			}
			
			return false;
		}
	}
	
	public System.Action onTurnStarted;
	public System.Action onTurnEnded;
	
	/// <summary>
	/// Indexed by (int)MusicType in PlayMusic, so the order must match the enum: Intro takes the
	/// first entry and GameWarTime the fifth. A new enum member needs an entry at the same
	/// position, and _lastMusicTime is sized from this array.
	/// </summary>
	public readonly string[] MUSIC_NAMES = new string[]{"Executive Command Intro", "Executive Command Brass Loop", "Executive Command Level", "news_jingle", "Executive Command War"};
	
	public enum MusicType{Intro, Menu, GamePeaceTime, Intermission, GameWarTime}
	
	private readonly string[] SWISH_SFX = new string[]{"swish01", "swish02", "swish03", "swish04", "swish05", "swish06", "swish07", "swish08"};

	/// <summary>
	/// Only one pair of save callbacks is kept. A second SaveGame call made before the first one
	/// reports back replaces the pair, so the earlier caller's callbacks never run.
	/// </summary>
	private System.Action _onSaveSuccess;
	private System.Action _onSaveFailure;
	private Coroutine _crHideSavedGame;
	private System.DateTime _lastPlaytimeUpdate;
	/// <summary>
	/// One saved playback position, in samples, per MusicType. It lets a track resume where it left
	/// off when PlayMusic switches back to it.
	/// </summary>
	private int[] _lastMusicTime;
	private MusicType _currentMusicType;
	/// <summary>
	/// Null until the first PlayMusic call; after that it always refers to the most recently
	/// started background track.
	/// </summary>
	private SoundInterface? _currentMusic;
	/// <summary>
	/// Filled by HandleAideHide_CR and consumed by EndTurn_ShowIntermission. When the current task
	/// expired it is added first, which is why that method checks index 0.
	/// </summary>
	private List<string> _expiredTasks;
	private float _lastMusicVolume;
	/// <summary>
	/// Guards _lastMusicVolume so overlapping stingers record the pre-duck volume only once.
	/// </summary>
	private bool _isMusicDucked;
	private Coroutine _crFadeMusic;
	private List<Graphic> _disabledGraphics = new List<Graphic>();
	private List<ParticleSystem> _disabledParticles = new List<ParticleSystem>();
	/// <summary>
	/// Pairs DisableGraphicsInViews with EnableGraphicsInViews; each method refuses to run twice in
	/// a row.
	/// </summary>
	private bool _hasDisabledGraphics = false;
	
	private void Awake()
	{
		instance = this;
		_lastPlaytimeUpdate = System.DateTime.Now;
		
		session = new GameSession();
		// Created with zero duration; StartTurn and ResumeTurn reset it to the turn's length
		// before starting it.
		turnTimer = new Utils.Timer(0, false, false);
		turnTimer.onComplete += HandleTurnTimer_Complete;
		turnTimer.onUpdate += HandleTurnTimer_Update;
		
		targetMusicVolume = 1f;
		
		// All slots start at zero, so each track plays from its beginning the first time it is
		// chosen.
		_lastMusicTime = new int[MUSIC_NAMES.Length];
		_expiredTasks = new List<string>();
		isTurnActive = false;
	}
	
	private void Update()
	{
		// The turn timer advances only here, by frame time, so its update and complete handlers
		// run inside this component's Update.
		turnTimer.Update(Time.deltaTime);
	}
	
	/// <summary>
	/// session.playtime is kept as a TimeSpan string. This parses it, adds the wall-clock time
	/// since the last call and writes it back; for example "01:00:00" plus 90 seconds becomes
	/// "01:01:30". Because DateTime.Now is used, any real time between calls is counted.
	/// </summary>
	public void UpdatePlaytime()
	{
		System.DateTime now = System.DateTime.Now;
		TimeSpan delta = now - _lastPlaytimeUpdate;
		// TimeSpan.Parse throws a FormatException if session.playtime is not a valid TimeSpan
		// string.
		TimeSpan playtime = TimeSpan.Parse(session.playtime);
		
		playtime += delta;
		
		session.playtime = playtime.ToString();
		
		_lastPlaytimeUpdate = now;

		UnityEngine.Debug.Log("Playtime is now: " + session.playtime);
	}
	
	/// <summary>
	/// Does nothing when saveGame is false. When aide messages are still queued, the save waits
	/// until the aide view hides; otherwise it is requested after a 2-second delay.
	/// </summary>
	public void LeaveBuilding(bool saveGame)
	{
		AideView aideView = ViewManager.instance.GetView<AideView>();
		
		if(saveGame && aideView.queuedMessageCount > 0)
		{
			aideView.onHide += HandleAideViewHide;
		}
		else if(saveGame)
		{
			// Passing null callbacks also clears any callbacks left over from an earlier SaveGame
			// call.
			SaveGame(2, null, null);
		}
	}
	
	private void HandleAideViewHide(BaseView view)
	{
		// Unsubscribing first makes the handler one-shot, so later aide hides do not trigger more
		// saves.
		view.onHide -= HandleAideViewHide;
		
		// save immediate
		SaveGame();
	}
	
	/// <summary>
	/// Turns off every visible Graphic and every active particle object in active views, except the
	/// view passed as ignore, and records each one so EnableGraphicsInViews can restore exactly
	/// those.
	/// </summary>
	public void DisableGraphicsInViews(BaseView ignore)
	{
		if (_hasDisabledGraphics)
		{
			UnityEngine.Debug.LogError("You must call EnableGraphicsInViews() before calling DisableGraphicsInViews() again!");
			return;
		}
		
		_hasDisabledGraphics = true;
		BaseView[] views = ViewManager.instance.GetAllViews();
		
		foreach(BaseView view in views)
		{
			if (!view.gameObject.activeInHierarchy) continue;
			if (view == ignore) continue;
		
			// Inactive children are included, but only graphics that are enabled with alpha above
			// zero are recorded, so graphics that were already hidden are not switched on by
			// EnableGraphicsInViews.
			Graphic[] graphics = view.GetComponentsInChildren<Graphic>(true);
			
			foreach(Graphic graphic in graphics)
			{
				if (graphic.enabled && graphic.canvasRenderer.GetAlpha() > 0)
				{
					graphic.enabled = false;
					_disabledGraphics.Add(graphic);
				}
			}

			ParticleSystem[] particles = view.gameObject.GetComponentsInChildren<ParticleSystem>(true);
			
			foreach(ParticleSystem particle in particles)
			{
				// This tests activeSelf and not activeInHierarchy, so a particle object under an
				// inactive parent is still recorded and later set active again.
				if (particle.gameObject.activeSelf)
				{
					particle.gameObject.SetActive(false);
					_disabledParticles.Add(particle);
				}
			}		
		}
	}
	
	public void EnableGraphicsInViews()
	{
		if (!_hasDisabledGraphics)
		{
			UnityEngine.Debug.Log("No graphics have been disabled previously!");
			return;
		}
		
		foreach(Graphic graphic in _disabledGraphics)
		{
			graphic.enabled = true;
		}
		
		foreach(ParticleSystem particle in _disabledParticles)
		{
			particle.gameObject.SetActive(true);
		}
		
		// The lists are cleared after restoring, so the next disable pass starts from an empty
		// record.
		_disabledGraphics.Clear();
		_disabledParticles.Clear();
		
		_hasDisabledGraphics = false;
	}
	
	/// <summary>
	/// The house speaker is drawn from avatars 0–5 and the VP from avatars 6–11. The player's
	/// avatar is removed from both pools first, so neither character can match the player. For
	/// example, if the player is Avatar2, the speaker comes from 0, 1, 3, 4 or 5 and the VP pool
	/// keeps all six.
	/// </summary>
	public void RandomizeSpeakerAndVp()
	{
		List<AvatarType> avatars = new List<AvatarType>()
		{
			AvatarType.Avatar0,
			AvatarType.Avatar1,
			AvatarType.Avatar2,
			AvatarType.Avatar3,
			AvatarType.Avatar4,
			AvatarType.Avatar5
		};
		
		List<AvatarType> vpAvatars = new List<AvatarType>()
		{
			AvatarType.Avatar6,
			AvatarType.Avatar7,
			AvatarType.Avatar8,
			AvatarType.Avatar9,
			AvatarType.Avatar10,
			AvatarType.Avatar11
		};
		
		int index = 0;
		avatars.Remove(session.avatar);
		vpAvatars.Remove(session.avatar);
		
		// The integer Random.Range excludes its upper bound, so every index stays within the list.
		index = UnityEngine.Random.Range(0, avatars.Count);
		session.houseSpeakerAvatar = avatars[index];
		
		index = UnityEngine.Random.Range(0, vpAvatars.Count);
		session.vpAvatar = vpAvatars[index];
	}
	
	// save game methods
	public void SaveGame(float delay = 0, System.Action onSuccess = null, System.Action onFailure = null)
	{
		_onSaveSuccess = onSuccess;
		_onSaveFailure = onFailure;
		
		// Only an exact zero saves at once; any other delay, including a negative one, goes
		// through the coroutine.
		if (delay == 0)
		{
			ViewManager.instance.GetView<OverlayView>().ShowSavingIndicator();
			SaveManager.instance.SaveGame(SaveGame_Success, SaveGame_Failure);
		}
		else
		{
			StartCoroutine(SaveGame_Delay(delay));
		}
	}
	
	private IEnumerator SaveGame_Delay(float delay)
	{
		yield return new WaitForSeconds(delay);
		ViewManager.instance.GetView<OverlayView>().ShowSavingIndicator();
		SaveManager.instance.SaveGame(SaveGame_Success, SaveGame_Failure);
	}
	
	private void SaveGame_Success()
	{
		if (_onSaveSuccess != null)
		{
			_onSaveSuccess();
		}
		
		// Restarting the hide coroutine keeps the saving indicator visible for two seconds after
		// the most recent result, not after the first one.
		if (_crHideSavedGame != null)
		{
			StopCoroutine(_crHideSavedGame);
		}
		
		_crHideSavedGame = StartCoroutine(HideSaveGame());
		
		// commit stats on save
		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.CommitStats(null, null);
		}
	}
	
	private void SaveGame_Failure()
	{
		if (_onSaveFailure != null)
		{
			_onSaveFailure();
		}
		
		if (_crHideSavedGame != null)
		{
			StopCoroutine(_crHideSavedGame);
		}
		
		_crHideSavedGame = StartCoroutine(HideSaveGame());
	}
	
	private IEnumerator HideSaveGame()
	{
		yield return new WaitForSeconds(2);
		ViewManager.instance.GetView<OverlayView>().HideSavingIndicator();
		// Clearing the field stops a later save result from calling StopCoroutine on a coroutine
		// that has already finished.
		_crHideSavedGame = null;
	}
	
	// methods for message handling
	public string GetString(LocalizationKey key)
	{
		return GetString(key.value);
	}
	
	public string GetString(string key)
	{
		return ParseString(LocalizationManager.instance.GetString(key));
	}
	
	/// <summary>
	/// Replaces the three placeholders in the order [issue], [gender], [warNation]. [gender]
	/// becomes the localized "Gender_" + session.gender string. All three lookups run even when the
	/// string contains none of the placeholders.
	/// </summary>
	public string ParseString(string str)
	{
		return str.Replace("[issue]", ContentManager.instance.GetIssue(session.issue).name).Replace("[gender]", LocalizationManager.instance.GetString("Gender_" + session.gender)).Replace("[warNation]", ContentManager.instance.GetWarNationName(session.warNationId));
	}
	
	// methods for audio
	public SoundInterface PlayStinger(string sfx)
	{
		// With overlapping stingers, only the first one records the volume. For example, at 0.8
		// the first stinger saves 0.8 and a second stinger leaves it unchanged, so the restore
		// never goes back to the ducked 0.1.
		if(!_isMusicDucked)
		{
			_lastMusicVolume = SoundManager.GetVolume(SoundChannel.BG);
			_isMusicDucked = true;
		}
		SetMusicVolume(0.1f, 0.1f);
		
		SoundInterface intf = SoundManager.PlaySFX(sfx);
		intf.AddOnCompletedAction(HandleStingerComplete);
		return intf;
	}
	
	private void HandleStingerComplete()
	{
		_isMusicDucked = false;
		SetMusicVolume(_lastMusicVolume, 1);
	}
	
	public void PlaySwish(float volume)
	{
		// Swishes are skipped entirely while muted, rather than played at zero volume.
		if(session.muted) return;
		
		string swish = SWISH_SFX[UnityEngine.Random.Range(0, SWISH_SFX.Length)];
		SoundInterface intf = SoundManager.PlaySFX(swish);
		intf.volumeOverride = volume;
	}
	
	public SoundInterface PlaySFX(string sfx)
	{
		return SoundManager.PlaySFX(sfx);
	}
	
	/// <summary>
	/// While muted, volume requests are ignored. A request for the volume the channel already has
	/// is also ignored; any other request stops the running fade and starts a new one from the
	/// current level.
	/// </summary>
	public void SetMusicVolume(float volume, float duration)
	{
		if(session.muted) return;
		
		// if no change in music volume, just return
		if (SoundManager.GetVolume(SoundChannel.BG) == volume) return;
		
		if (_crFadeMusic != null)
		{
			StopCoroutine(_crFadeMusic);
		}
		
		_crFadeMusic = StartCoroutine(FadeMusicVolume(volume, duration));
	}
	
	/// <summary>
	/// Linear fade driven by elapsed game time. For example, from 1.0 to 0.1 over 0.1 s, after 0.05
	/// s the scale is 0.5 and the volume is 1.0 + (−0.9 × 0.5) = 0.55. The loop ends on the first
	/// frame the scale reaches 1, after writing the exact target.
	/// </summary>
	private IEnumerator FadeMusicVolume(float targetVolume, float duration)
	{
		targetMusicVolume = targetVolume;
		float startTime = Time.time;
		float startVolume = SoundManager.GetVolume(SoundChannel.BG);
		float amount = targetVolume - startVolume;
		float scale = 0;
		
		while(scale < 1)
		{
			scale = Mathf.Clamp((Time.time - startTime) / duration, 0, 1);
			
			SoundManager.SetVolume(SoundChannel.BG, startVolume + (amount * scale));
			
			// Muting during a fade forces the channel to zero and ends the fade at once.
			if(session.muted)
			{
				SoundManager.SetVolume(SoundChannel.BG, 0);
				break;
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// When no track is playing, the new one fades in from the start. When the requested track
	/// differs from the current one, the old track's sample position is saved under its type, the
	/// old track fades out, and the new one fades in at the position saved for its own type.
	/// Requesting the track that is already playing does nothing.
	/// </summary>
	public void PlayMusic(MusicType type)
	{
		string musicName = MUSIC_NAMES[((int)type)];
		
		if(_currentMusic == null)
		{
			_currentMusic = SoundManager.PlayBG(musicName).FadeIn(0.5f);
			_currentMusicType = type;
		}
		else if(_currentMusic.Value.name != musicName)
		{
			// save off current time
			_lastMusicTime[((int)_currentMusicType)] = _currentMusic.Value._audioSource.timeSamples;
			
			// fade out current track and play new
			_currentMusic.Value.FadeOutStop(0.5f);
			_currentMusic = SoundManager.PlayBG(musicName).FadeIn(0.5f);
			_currentMusicType = type;
			
			// set music time if needed
			_currentMusic.Value._audioSource.timeSamples = _lastMusicTime[((int)_currentMusicType)];
		}
	}
	
	// methods for handling top-level views
	public void LoadGameplayViews(System.Action onComplete = null)
	{
		// Only one pending completion callback is kept; a second call before loading finishes
		// replaces it.
		_onLoadGameplayViewsComplete = onComplete;
		
		StartCoroutine(LoadGameplayViews_CR());
	}
	
	/// <summary>
	/// Both end-of-frame waits separate input, unloading and loading across frames. Only the
	/// mid-canvas batch reports completion, so the callback does not wait for the back-canvas load.
	/// </summary>
	private IEnumerator LoadGameplayViews_CR()
	{	
		// delay to handle input gaps
		yield return new WaitForEndOfFrame();
		
		// unload the menuviews
		ViewManager.instance.UnloadViews(typeof(LoginView), 
										typeof(TitleMenuView), 
										typeof(CreditsView), 
										typeof(AvatarSelectionView));
		
		// delay to handle unload gaps
		yield return new WaitForEndOfFrame();
		
		// start loading the backcanvas views
		ViewManager.instance.LoadViews(null,
										"BackCanvas",
										typeof(GameplayView));
		
		// start loading the midcanvas views
		ViewManager.instance.LoadViews(LoadGameplayViews_Complete,
									   "MidCanvas",
									   typeof(AgendaSelectionView),
									   typeof(DelegationView),
									   typeof(IntermissionView),
									   typeof(SpeechView),
									   typeof(EndScreenView),
									   typeof(WhiteHouseView),
									   typeof(HudView),
									   typeof(CertificateView),
									   typeof(CongressCutsceneView),
									   typeof(DiplomacyCutsceneView),
									   typeof(OverlayView),
									   typeof(AideView),
									   typeof(HelpView));
	}
	
	private System.Action _onLoadGameplayViewsComplete;
	
	/// <summary>
	/// Unused assets are released after the new views load, which frees whatever only the unloaded
	/// views were using.
	/// </summary>
	private void LoadGameplayViews_Complete()
	{
		Resources.UnloadUnusedAssets();
		
		if (_onLoadGameplayViewsComplete != null)
		{
			_onLoadGameplayViewsComplete();
		}
	}
	
	public void LoadMainMenuViews(System.Action onComplete = null)
	{
		_onLoadMainMenuViewsComplete = onComplete;
		
		StartCoroutine(LoadMainMenuViews_CR());
	}
	
	/// <summary>
	/// The unload list also covers the back-canvas GameplayView, so none of the gameplay views
	/// remain while the menu is shown.
	/// </summary>
	private IEnumerator LoadMainMenuViews_CR()
	{	
		// delay to handle input gaps
		yield return new WaitForEndOfFrame();
		
		// unload assets (except background)
		ViewManager.instance.UnloadViews(typeof(GameplayView), 
										typeof(AgendaSelectionView),
										typeof(AideView),
										typeof(CongressCutsceneView),
										typeof(DelegationView),
										typeof(DiplomacyCutsceneView),
										typeof(HelpView),
										typeof(HudView),
										typeof(IntermissionView),
										typeof(OverlayView),
										typeof(SpeechView),
										typeof(EndScreenView),
										typeof(CertificateView),
										typeof(WhiteHouseView));
		
		// delay to handle unload gaps
		yield return new WaitForEndOfFrame();
		
		// start loading the menu views
		ViewManager.instance.LoadViews(LoadMainMenuViews_Complete,
									   "MidCanvas",
									   typeof(LoginView), 
									   typeof(TitleMenuView), 
									   typeof(CreditsView), 
									   typeof(AvatarSelectionView));
	}
	
	private System.Action _onLoadMainMenuViewsComplete;
	
	private void LoadMainMenuViews_Complete()
	{
		Resources.UnloadUnusedAssets();
		
		if (_onLoadMainMenuViewsComplete != null)
		{
			_onLoadMainMenuViewsComplete();
		}
	}
	
	// main game methods
	public void StartFirstTurn()
	{
		LoadGameplayViews(StartFirstTurn_ViewsLoaded);
	}
	
	private void StartFirstTurn_ViewsLoaded()
	{
		ViewManager.instance.GetView<LoadingView>().Hide();
		
		IntermissionView intermissionView = ViewManager.instance.GetView<IntermissionView>();
		intermissionView.onHide += StartFirstTurn_IntermissionComplete;
		intermissionView.Show(IntermissionView.Type.Opening);
	}
	
	private void StartFirstTurn_IntermissionComplete(BaseView view)
	{
		view.onHide -= StartFirstTurn_IntermissionComplete;
		
		StartCoroutine(StartFirstTurn_IntermissionComplete_CR());
	}
	
	private IEnumerator StartFirstTurn_IntermissionComplete_CR()
	{
		ViewManager.instance.GetView<GameplayView>().Show();
		
		// wait one frame so gameplay can hide button instances
		yield return new WaitForEndOfFrame();
		
		// NextTurn increments session.currentTurn before starting it, so the turn started here is
		// the one after the session's current value.
		NextTurn();
		
		// wait one frame so we don't get any errant animations
		yield return new WaitForEndOfFrame();
		
		ViewManager.instance.GetView<HudView>().Show();
	}
	
	public void EndGame()
	{
		StartCoroutine(EndGame_CR());
	}
	
	/// <summary>
	/// Unlike EndTurn, this neither expires tasks nor shows an intermission. It stops the timer,
	/// updates playtime and shows the end screen, with the HUD's sidebar and help on and its clock
	/// off.
	/// </summary>
	private IEnumerator EndGame_CR()
	{
		// hide all views
		ViewManager.instance.HideAllViews();
		yield return new WaitForEndOfFrame();
		
		// stop the timer
		turnTimer.Stop();
		
		// show the hud
		HudView hud = ViewManager.instance.GetView<HudView>();
		hud.Show();
		hud.enableSidebar = true;
		hud.enableClock = false;
		hud.enableHelp = true;
		
		// update playtime
		instance.UpdatePlaytime();
		
		// show the end screen
		ViewManager.instance.GetView<EndScreenView>().Show();
		
		// show hud again because gameplay hides it
		ViewManager.instance.GetView<HudView>().Show();
	}
	
	/// <summary>
	/// War turns are counted only while at war. If the new index is past the last configured turn,
	/// only an error is logged; the counter stays incremented and no turn starts. For example, with
	/// 4 turns, leaving turn 3 gives index 4 and logs the error.
	/// </summary>
	public void NextTurn()
	{
		session.currentTurn++;
		
		if(session.warState == WarState.War)
		{
			session.warTurn++;
		}
		
		if(session.currentTurn < SettingsManager.instance.settings.turns.Length)
		{
			ViewManager.instance.GetView<HudView>().Show();
			ViewManager.instance.GetView<GameplayView>().Show();
			
			StartTurn(session.currentTurn);
		}
		else
		{
			UnityEngine.Debug.LogError("No more turns!");
		}
	}
	
	#region save & resume
	/// <summary>
	/// Rebuilds a saved turn from session.currentTurn. Unlike StartTurn, it places the player at
	/// the saved waypoint, keeps the session's events, does not save, and does not raise
	/// onTurnStarted.
	/// </summary>
	public void ResumeTurn(int turnIndex, float turnTime)
	{
		Settings.Turn turn = SettingsManager.instance.settings.turns[session.currentTurn];
		
		// show the gameplay view
		GameplayView view = ViewManager.instance.GetView<GameplayView>();
		view.Show();
		
		// place player
		Waypoint waypoint = view.waypointManager.GetWaypointById(session.waypointID);
		view.player.MoveTo(waypoint);
		
		// disable the capitol building
		view.GetBuilding(DepartmentType.Capitol).isAvailable = false;
		
		// set building availability
		view.GetBuilding(DepartmentType.Defense).isAvailable = turn.buildings.defense;
		view.GetBuilding(DepartmentType.Health).isAvailable = turn.buildings.health;
		view.GetBuilding(DepartmentType.Treasury).isAvailable = turn.buildings.treasury;
		view.GetBuilding(DepartmentType.Education).isAvailable = turn.buildings.education;
		view.GetBuilding(DepartmentType.Energy).isAvailable = turn.buildings.energy;
		view.GetBuilding(DepartmentType.Security).isAvailable = turn.buildings.security;
		view.GetBuilding(DepartmentType.WhiteHouse).isAvailable = turn.buildings.whiteHouse;
		view.GetBuilding(DepartmentType.Capitol).isAvailable = turn.buildings.capitol;
		view.GetBuilding(DepartmentType.State).isAvailable = turn.buildings.state;
		view.GetBuilding(DepartmentType.Airport).isAvailable = turn.buildings.airport;
		
		// The Congress indicator follows the capitol's availability for this turn; an invitation
		// that fired earlier is restored further down.
		if(turn.buildings.capitol)
		{
			view.EnableCongressIndicator();
		}
		else
		{
			view.DisableCongressIndicator();
		}
		
		// set hud options
		HudView hudView = ViewManager.instance.GetView<HudView>();
		hudView.Show();
		hudView.enableClock = turn.hudOptions.enableClock;
		hudView.enableSidebar = turn.hudOptions.enableSidebar;
		hudView.enableHelp = turn.hudOptions.enableHelp;
		
		// start the turn timer
		turnTimer.Reset(turn.duration);
		turnTimer.Start();
		turnTimer.time = turnTime;
		
		// handle on-start events
		if(turn.duration == -1)
		{
			for(int i = 0; i < session.gameEvents.Count; i++)
			{
				EventState state = session.gameEvents[i];
				ExecuteEvent(state);
			}
		}
		
		// Restores, silently, the first Congress invitation that fired but never completed,
		// provided agenda support is still below the maximum. This makes the capitol available and
		// turns on its indicator without repeating the aide message.
		if(session.agendaSupport < SettingsManager.instance.settings.generalSettings.maxAgendaSupport)
		{
			foreach(EventState eventState in session.gameEvents)
			{
				if(eventState.type == GameEventType.CongressInvitationEvent && eventState.hasFired && !eventState.isComplete)
				{
					ShowCongressInvitation(true);
					break;
				}
			}
		}
		
		// refresh the avatars
		session.avatar = session.avatar;
		session.houseSpeakerAvatar = session.houseSpeakerAvatar;
		session.vpAvatar = session.vpAvatar;
		
		// set the flag that the current turn is active
		isTurnActive = true;
	}
	#endregion
	
	#region game flow
	/// <summary>
	/// An index outside the configured turns logs an error and changes no state.
	/// </summary>
	public void StartTurn(int turnIndex)
	{
		if(turnIndex >= SettingsManager.instance.settings.turns.Length || turnIndex < 0)
		{
			UnityEngine.Debug.LogError("Turn index not valid!");
			return;
		}
		
		Settings.Turn turn = SettingsManager.instance.settings.turns[turnIndex];
		
		// clear mailbox
		if(turn.clearMailbox)
		{
			session.ClearMailbox();
		}
		
		// clear player queue
		if(turn.clearQueue)
		{
			session.SetCurrentTask(null);
			session.ClearQueue();
		}
		
		// set building availability
		GameplayView view = ViewManager.instance.GetView<GameplayView>();
		// Building clicks are re-enabled before availability is applied, so this turn's settings
		// alone decide which buildings are usable.
		view.EnableAllBuildingClicks();
		
		view.GetBuilding(DepartmentType.Defense).isAvailable = turn.buildings.defense;
		view.GetBuilding(DepartmentType.Health).isAvailable = turn.buildings.health;
		view.GetBuilding(DepartmentType.Treasury).isAvailable = turn.buildings.treasury;
		view.GetBuilding(DepartmentType.Education).isAvailable = turn.buildings.education;
		view.GetBuilding(DepartmentType.Energy).isAvailable = turn.buildings.energy;
		view.GetBuilding(DepartmentType.Security).isAvailable = turn.buildings.security;
		view.GetBuilding(DepartmentType.WhiteHouse).isAvailable = turn.buildings.whiteHouse;
		view.GetBuilding(DepartmentType.Capitol).isAvailable = turn.buildings.capitol;
		view.GetBuilding(DepartmentType.State).isAvailable = turn.buildings.state;
		view.GetBuilding(DepartmentType.Airport).isAvailable = turn.buildings.airport;
		
		// spawn player at white house
		view.player.MoveTo(view.GetBuilding(DepartmentType.WhiteHouse).waypoint);
		view.player.avatar.SetFacing(AvatarControl.Facing.FrontRight);
		
		if(turn.buildings.capitol)
		{
			view.EnableCongressIndicator();
		}
		else
		{
			view.DisableCongressIndicator();
		}
		
		// set hud options
		HudView hudView = ViewManager.instance.GetView<HudView>();
		hudView.enableClock = turn.hudOptions.enableClock;
		hudView.enableSidebar = turn.hudOptions.enableSidebar;
		hudView.enableHelp = turn.hudOptions.enableHelp;
		
		// set up scheduled events
		LoadScheduledEvents(turn.events);
		
		// start the turn timer
		turnTimer.Reset(turn.duration);
		turnTimer.Start();
		// turnTime is zeroed so a save requested now records the start of the turn.
		session.turnTime = 0;
		
		// handle on-start events
		SaveGame();
		
		if(turn.duration == -1)
		{
			for(int i = 0; i < session.gameEvents.Count; i++)
			{
				EventState state = session.gameEvents[i];
				ExecuteEvent(state);
			}
		}
		
		// Listeners run before isTurnActive becomes true, so during onTurnStarted it still reads
		// false.
		if(onTurnStarted != null)
		{
			onTurnStarted();
		}
		
		// set the flag that the current turn is active
		isTurnActive = true;
	}
	
	public void EndTurn()
	{
		isTurnActive = false;
		// The timer is stopped before anything else, so no further updates fire events while the
		// turn winds down.
		turnTimer.Stop();
		
		// StartCoroutine runs the coroutine up to its first yield before returning. The HUD show,
		// path cancel, turnTime save and event clear therefore happen before onTurnEnded listeners
		// run. In the no-expiry branch, which has no yield at all, the intermission is also shown
		// first.
		StartCoroutine(EndTurn_CR());
		
		if(onTurnEnded != null)
		{
			onTurnEnded();
		}
	}
	
	private IEnumerator EndTurn_CR()
	{
		// show the hud
		HudView hud = ViewManager.instance.GetView<HudView>();
		hud.Show();
		
		// make sure message bubble is hidden
		AideView aide = ViewManager.instance.GetView<AideView>();
		aide.Hide();
		
		// cancel player pathing
		GameplayView gameplay = ViewManager.instance.GetView<GameplayView>();
		gameplay.player.CancelPath();
		
		// save off how long turn was in progress
		session.turnTime = turnTimer.time;
		
		// kill rest of events this turn
		session.ClearEvents();
		
		// With unfinished non-bill tasks, the aide first shows an expiry message, using a
		// different key on turn 1, and the expiry chain runs after it. Otherwise the intermission
		// is shown straight away, and its hide handler starts the next turn.
		if(HasNonBillTasks())
		{
			yield return new WaitForEndOfFrame();
			
			AideView.BaseMessage message = new AideView.TextMessage(new string[] { (session.currentTurn == 1) ? "Aide_ExpireYear1" : "Aide_Expire" });
			message.expression = AideView.Expression.Disappointed;
			message.onComplete += HandleTasksExpireMessageShown;
			aide.Show(message);
		}
		else
		{
			hud.Hide();
			gameplay.Hide();
			
			IntermissionView intermission = ViewManager.instance.GetView<IntermissionView>();
			intermission.onHide += EndTurn_IntermissionComplete;
			intermission.Show(SettingsManager.instance.settings.turns[session.currentTurn].intermission);
		}
	}
	
	private bool HasNonBillTasks()
	{
		// first check the current task
		if(session.currentTaskId != null)
		{
			BaseTaskContent content = ContentManager.instance.GetTask(session.currentTaskId);
			if(content.type != TaskType.Bill) return true;
		}
		
		// then check the player queue
		foreach(string id in session.playerTasks)
		{
			BaseTaskContent content = ContentManager.instance.GetTask(id);
			if(content.type != TaskType.Bill) return true;
		}
		
		return false;
	}
	
	private void EndTurn_IntermissionComplete(BaseView view)
	{
		view.onHide -= EndTurn_IntermissionComplete;
		NextTurn();
	}
	
	/// <summary>
	/// The message finishing is not enough; expiry waits until the aide view itself hides.
	/// </summary>
	private void HandleTasksExpireMessageShown(AideView.BaseMessage message)
	{
		message.onComplete -= HandleTasksExpireMessageShown;
		ViewManager.instance.GetView<AideView>().onHide += HandleAideHide;
	}
	
	private void HandleAideHide(BaseView view)
	{
		view.onHide -= HandleAideHide;
		
		StartCoroutine(HandleAideHide_CR());
	}
	
	/// <summary>
	/// Expires the current task first, then queued tasks from the back. Military tasks cost
	/// militaryFailed and other non-bill tasks cost delegateFail, summed into one approval change.
	/// For example, an expired diplomacy current task plus two queued military tasks apply
	/// delegateFail + 2 × militaryFailed. Each expiry plays a half-volume swish and waits 0.2 s.
	/// </summary>
	private IEnumerator HandleAideHide_CR()
	{
		// check each open task
		Settings.ApprovalModifiers approvalModifiers = SettingsManager.instance.settings.approvalModifiers;
		HudView hud = ViewManager.instance.GetView<HudView>();
		int totalPenalty = 0;
		_expiredTasks.Clear();
		
		if(session.currentTaskId != null)
		{
			BaseTaskState task = session.GetTask(session.currentTaskId);
			if(task.type != TaskType.Bill)
			{
				_expiredTasks.Add(session.currentTaskId);
				hud.currentTaskControl.Expire();
				totalPenalty += (task.type == TaskType.Military) ? approvalModifiers.military.militaryFailed : approvalModifiers.diplomacy.delegateFail;
				PlaySwish(0.5f);
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		// The queue is walked from its last index down, and the tasks' ids are added to
		// _expiredTasks in that order after the current task.
		for(int i = session.playerTasks.Count - 1; i > -1; i--)
		{
			BaseTaskState task = session.GetTask(session.playerTasks[i]);
			if(task.type != TaskType.Bill)
			{
				_expiredTasks.Add(task.id);
				hud.ExpireTask(i);
				totalPenalty += (task.type == TaskType.Military) ? approvalModifiers.military.militaryFailed : approvalModifiers.diplomacy.delegateFail;
				PlaySwish(0.5f);
				yield return new WaitForSeconds(0.2f);
			}
		}
		
		yield return new WaitForSeconds(0.5f);
		
		// adjust approval accordingly
		session.SetApproval(session.approvalRating + totalPenalty, true);

		// wait for message to show
		yield return new WaitForSeconds(1.5f);

		// If the aide view is showing after the approval change, the intermission waits until it
		// hides; otherwise it starts now.
		AideView aideView = ViewManager.instance.GetView<AideView>();
		if(aideView.gameObject.activeInHierarchy)
		{
			aideView.onHide += HandleAideApprovalWarningDismissed;
		}
		else
		{
			// show intermission
			StartCoroutine(EndTurn_ShowIntermission());
		}
	}
	
	private void HandleAideApprovalWarningDismissed(BaseView view)
	{
		view.onHide -= HandleAideApprovalWarningDismissed;
		StartCoroutine(EndTurn_ShowIntermission());
	}

	/// <summary>
	/// The intermission is shown first, and the expired tasks are marked failed one frame later.
	/// Military failures always add militaryFailed to endWarProgress; diplomacy failures add
	/// diplomacyFailed only when their content is a wartime task.
	/// </summary>
	private IEnumerator EndTurn_ShowIntermission()
	{
		ViewManager.instance.GetView<HudView>().Hide();
		ViewManager.instance.GetView<GameplayView>().Hide();
		
		IntermissionView intermission = ViewManager.instance.GetView<IntermissionView>();
		intermission.onHide += EndTurn_IntermissionComplete;
		intermission.Show(SettingsManager.instance.settings.turns[session.currentTurn].intermission);
		
		yield return new WaitForEndOfFrame();
		
		// handle war progress from timeouts
		for(int i = 0; i < _expiredTasks.Count; i++)
		{
			// The current task is skipped here because it is handled below, where it is replaced
			// by the next queued task instead of being removed from the queue.
			if(_expiredTasks[i] == session.currentTaskId) continue;
			BaseTaskState task = session.GetTask(_expiredTasks[i]);
			if(task.type == TaskType.Military)
			{
				task.state = BaseTaskState.State.Failed;
				session.RemovePlayerTask(task.id);
				session.endWarProgress += SettingsManager.instance.settings.warSettings.militaryFailed;
			}
			else if(task.type == TaskType.Diplomacy)
			{
				task.state = BaseTaskState.State.Failed;
				session.RemovePlayerTask(task.id);
				
				// only if currently in a war
				DiplomacyTaskContent content = ContentManager.instance.GetTask(task.id) as DiplomacyTaskContent;
				if(content.warState == WarState.War)
				{
					session.endWarProgress += SettingsManager.instance.settings.warSettings.diplomacyFailed;
				}
			}
		}
		
		// Index 0 is checked because HandleAideHide_CR adds the current task before any queued
		// ones.
		if(session.currentTaskId == _expiredTasks[0])
		{
			BaseTaskState task = session.GetTask(session.currentTaskId);
			if(task.type == TaskType.Military)
			{
				task.state = BaseTaskState.State.Failed;
				session.SetCurrentTask(session.DequeuePlayerTask());
				session.endWarProgress += SettingsManager.instance.settings.warSettings.militaryFailed;
			}
			else if(task.type == TaskType.Diplomacy)
			{
				task.state = BaseTaskState.State.Failed;
				session.SetCurrentTask(session.DequeuePlayerTask());
				
				// only if currently in a war
				DiplomacyTaskContent content = ContentManager.instance.GetTask(task.id) as DiplomacyTaskContent;
				if(content.warState == WarState.War)
				{
					session.endWarProgress += SettingsManager.instance.settings.warSettings.diplomacyFailed;
				}
			}
			
			// The handled current task is dropped from the list, leaving only the queued ids.
			_expiredTasks.RemoveAt(0);
		}
	}
	#endregion
	
	#region congress invite
	/// <summary>
	/// The silent path makes the capitol available at once, with no aide message; it is used when
	/// restoring an invitation on resume. The non-silent path waits until the aide message
	/// completes.
	/// </summary>
	public void ShowCongressInvitation(bool silent = false)
	{
		if(!silent)
		{
			AideView.BaseMessage message = new AideView.TextMessage(new string[]{ "Aide_CongressInvitation" });
			message.onComplete += HandleCongressMessageComplete;
			ViewManager.instance.GetView<AideView>().Show(message);
		}
		else
		{
			GameplayView view = ViewManager.instance.GetView<GameplayView>();
			view.GetBuilding(DepartmentType.Capitol).isAvailable = true;
			view.EnableCongressIndicator();
		}
	}
	
	private void HandleCongressMessageComplete(AideView.BaseMessage message)
	{
		message.onComplete -= HandleCongressMessageComplete;
		
		GameplayView view = ViewManager.instance.GetView<GameplayView>();
		view.GetBuilding(DepartmentType.Capitol).isAvailable = true;
		view.EnableCongressIndicator();
	}
	
	public void HideCongressInvitation()
	{
		GameplayView view = ViewManager.instance.GetView<GameplayView>();
		view.GetBuilding(DepartmentType.Capitol).isAvailable = false;
		view.DisableCongressIndicator();
	}
	#endregion

	#region events
	/// <summary>
	/// The update on which the timer sits exactly at its duration is skipped. Each unfired event
	/// whose time is strictly below the elapsed time fires; for example, an event at 10 fires on
	/// the first update after the timer passes 10. Count is re-read every iteration, so events
	/// added during the loop are checked in the same pass.
	/// </summary>
	private void HandleTurnTimer_Update(Utils.Timer timer)
	{
		if(timer.time == timer.duration) return;
		
		// in case on-start events were not assigned to this turn
		for(int i = 0; i < session.gameEvents.Count; i++)
		{
			EventState state = session.gameEvents[i];
			if(!state.hasFired && state.time < timer.time)
			{
				ExecuteEvent(state);
			}
		}
		
		// add new mailbox tasks
		session.AddNewMailboxTasks();
		
		// decay approval
		Settings.Turn turn = SettingsManager.instance.settings.turns[session.currentTurn];
		// Decay is scaled by frame time, so the setting is a per-second rate. For example, a rate
		// of −0.5 over 2 seconds changes approval by −1.
		if(turn.enableApprovalDecay)
		{
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.generalSettings.approvalDecay * Time.deltaTime, false);
		}
		
		// save turn time
		session.turnTime = timer.time;
	}
	
	private void HandleTurnTimer_Complete(Utils.Timer timer)
	{
		EndTurn();
	}
	
	/// <summary>
	/// When the id lookup yields null, a war is chosen at random from all wars. War music starts
	/// only after the aide's war message completes.
	/// </summary>
	public void StartWar(string id = null)
	{
		WarContent war = ContentManager.instance.GetWar(id);
		if(war == null) 
		{
			System.Collections.ObjectModel.ReadOnlyCollection<WarContent> wars = ContentManager.instance.GetWars();
			war = wars[UnityEngine.Random.Range(0, wars.Count)];
		}
		
		AideView.WarMessage message = new AideView.WarMessage(war);
		message.onComplete += HandleWarMessageComplete;
		
		ViewManager.instance.GetView<AideView>().Show(message);
	}
	
	private void HandleWarMessageComplete(AideView.BaseMessage message)
	{
		message.onComplete -= HandleWarMessageComplete;
		PlayMusic(Game.MusicType.GameWarTime);
	}
	
	public void EndWar(string id)
	{
		// warTurn is set to −1 and warEndTurn to the current turn; NextTurn only increments
		// warTurn while the war state is War.
		session.warTurn = -1;
		session.warEndTurn = session.currentTurn;
		
		if(WebManager.instance.isLoggedIn)
		{
			WebManager.instance.SetStat("War Resolved", "Yes");
			WebManager.instance.SetStat("War Resolved On Turn", session.warEndTurn.ToString());
		}
		
		// clear out all military and in-war diplomacy
		for(int i = session.playerTasks.Count - 1; i > -1; i--)
		{
			BaseTaskState task = session.GetTask(session.playerTasks[i]);
			if(task.type == TaskType.Military)
			{
				session.RemovePlayerTaskAt(i);
			}
			else if(task.type == TaskType.Diplomacy)
			{
				DiplomacyTaskContent content = ContentManager.instance.GetTask(task.id) as DiplomacyTaskContent;
				if(content.warState == WarState.War)
				{
					session.RemovePlayerTaskAt(i);
				}
			}
		}
		
		if(session.currentTaskId != null)
		{
			BaseTaskState task = session.GetTask(session.currentTaskId);
			if(task.type == TaskType.Military)
			{
				session.SetCurrentTask(session.DequeuePlayerTask());
			}
			else if(task.type == TaskType.Diplomacy)
			{
				DiplomacyTaskContent content = ContentManager.instance.GetTask(task.id) as DiplomacyTaskContent;
				if(content.warState == WarState.War)
				{
					session.SetCurrentTask(session.DequeuePlayerTask());
				}
			}
		}
		
		session.ReplaceWartimeDiplomacy();
		
		// The id passed in is the diplomacy task that ended the war; the peace message is built
		// from its content, and peace music starts when the message completes.
		DiplomacyTaskContent diplomacy = ContentManager.instance.GetTask(id) as DiplomacyTaskContent;
		AideView.PeaceMessage message = new AideView.PeaceMessage(diplomacy);
		message.onComplete += HandlePeaceMessageComplete;
		
		ViewManager.instance.GetView<AideView>().Show(message);
	}
	
	private void HandlePeaceMessageComplete(AideView.BaseMessage message)
	{
		message.onComplete -= HandlePeaceMessageComplete;
		PlayMusic(Game.MusicType.GamePeaceTime);
	}
	
	/// <summary>
	/// Bills are drawn from the player's issue when agenda support is at its maximum and a random
	/// roll falls below billAgendaChance; otherwise the session's next bill is used. Military tasks
	/// ignore the immediate flag.
	/// </summary>
	public void AddRandomTask(TaskType type, bool immediate = false)
	{
		Settings settings = SettingsManager.instance.settings;
		
		if(type == TaskType.Bill)
		{
			// first, check if we should get an agenda bill (if we have enough agenda)
			if(session.agendaSupport >= settings.generalSettings.maxAgendaSupport && UnityEngine.Random.value < settings.generalSettings.billAgendaChance)
			{
				// use congress to establish our player agenda
				List<BillTaskContent> bills = ContentManager.instance.GetTasks(TaskType.Bill).Cast<BillTaskContent>().ToList().FindAll(x => x.issue == session.issue);
				
				// remove all completed or failed tasks (based on state)
				for(int i = bills.Count - 1; i > -1; i--)
				{
					BillTaskState state = session.GetTask(bills[i].id) as BillTaskState;
					if(state.state != BaseTaskState.State.Available)
					{
						bills.RemoveAt(i);
					}
				}
				
				// add an agenda bill if we have any available
				if(bills.Count > 0)
				{
					BaseTaskContent content = bills[UnityEngine.Random.Range(0, bills.Count)];
					BaseTaskState state = session.GetTask(content.id);
					AddBillTask(state, immediate);
					return;
				}
				else
				{
					UnityEngine.Debug.LogWarning("No available bills that match player's agenda!");
				}
			}
			
			// if no agenda bill is available, then fall out and get random bill
			BillTaskState nextBill = session.GetNextBill();
			
			AddBillTask(nextBill, immediate);
		}
		else if(type == TaskType.Diplomacy)
		{
			// Tasks from the other war state are dropped. During war, end-war tasks are removed
			// until endWarProgress reaches the threshold or while one is already held; after that,
			// only end-war tasks remain. For example, with a threshold of 10, progress of 12 and
			// none held, only endWar tasks survive.
			List<BaseTaskState> availableTasks = session.GetAvailableTasks(TaskType.Diplomacy);
			
			for(int i = availableTasks.Count - 1; i > -1; i--)
			{
				DiplomacyTaskContent task = ContentManager.instance.GetTask(availableTasks[i].id) as DiplomacyTaskContent;
				
				if(task.warState != session.warState)
				{
					availableTasks.RemoveAt(i);
				}
				else if(session.warState == WarState.War)
				{
					// remove/filter out all the end war tasks 
					if(session.endWarProgress < settings.warSettings.endWarThreshold || hasEndWarDiplomacy)
					{
						if(task.endWar)
						{
							availableTasks.RemoveAt(i);
						}
					}
					else if(!task.endWar)
					{
						availableTasks.RemoveAt(i);
					}
				}
			}
			
			if(availableTasks.Count == 0)
			{
				UnityEngine.Debug.LogError("No available diplomacy tasks to add!");
				return;
			}
			
			BaseTaskState nextDiplomacyTask = availableTasks[UnityEngine.Random.Range(0, availableTasks.Count)];
			AddDiplomacyTask(nextDiplomacyTask, immediate);
		}
		else if(type == TaskType.Military)
		{
			List<BaseTaskState> tasks = session.GetAvailableTasks(TaskType.Military);
			
			// remove all future war tasks
			for(int i = 0; i < tasks.Count; i++)
			{
				MilitaryTaskContent content = ContentManager.instance.GetTask(tasks[i].id) as MilitaryTaskContent;
				if(content.warTurn > session.currentTurn)
				{
					tasks.RemoveAt(i);
					i--;
				}
			}
			
			if(tasks.Count == 0)
			{
				UnityEngine.Debug.LogError("No available military tasks to add!");
				return;
			}
			
			BaseTaskState nextMilitaryTask = tasks[UnityEngine.Random.Range(0, tasks.Count)];
			AddMilitaryTask(nextMilitaryTask);
		}
	}
	
	/// <summary>
	/// A task of any type other than the three handled here is silently ignored.
	/// </summary>
	public void AddTaskByID(string id, bool immediate = false)
	{
		BaseTaskState task = session.GetTask(id);
		if(task == null)
		{
			UnityEngine.Debug.LogError("Unable to find task with id '" + id + "'!");
			return;
		}
		
		if(task.type == TaskType.Bill)
		{
			AddBillTask(task, immediate);
		}
		else if(task.type == TaskType.Diplomacy)
		{
			AddDiplomacyTask(task, immediate);
		}
		else if(task.type == TaskType.Military)
		{
			AddMilitaryTask(task);
		}
	}
	
	/// <summary>
	/// Bills and diplomacy tasks follow the same path: marked Ready and placed in the mailbox,
	/// where immediate is passed on to the session.
	/// </summary>
	private void AddBillTask(BaseTaskState task, bool immediate = false)
	{
		task.state = BaseTaskState.State.Ready;
		session.AddMailboxTask(task.id, immediate);
	}
	
	private void AddDiplomacyTask(BaseTaskState task, bool immediate = false)
	{
		task.state = BaseTaskState.State.Ready;
		session.AddMailboxTask(task.id, immediate);
	}
	
	/// <summary>
	/// Military tasks skip the mailbox and are shown directly as an aide message. This happens only
	/// when there is no current task or the queue reports a free slot for the task; otherwise an
	/// error is logged.
	/// </summary>
	private void AddMilitaryTask(BaseTaskState task)
	{
		// make sure current task exists or the player queue has space
		if(session.currentTaskId == null || session.GetAvailableSlots(task.id) > 0)
		{
			ViewManager.instance.GetView<AideView>().Show(new AideView.MilitaryMessage(ContentManager.instance.GetTask(task.id) as MilitaryTaskContent));
		}
		else
		{
			UnityEngine.Debug.LogError("Player queue is full!");
		}
	}
	
	public void AddEvent(EventState gameEvent)
	{
		session.AddEvent(gameEvent);
	}
	
	/// <summary>
	/// Maps each scheduled event to one EventState. Task events receive the content id, or
	/// RANDOM_ID when it is empty. Aide events keep the raw content id, because it holds their
	/// message keys. Congress and war events carry no id, and unrecognised types are skipped.
	/// </summary>
	private void LoadScheduledEvents(Settings.ScheduledEvent[] scheduledEvents)
	{
		// remove all game events
		session.ClearEvents();
		
		// reset (initialize) all the events in the list
		foreach(Settings.ScheduledEvent scheduledEvent in scheduledEvents)
		{
			string id = scheduledEvent.contentId;
			if(id == null || id.Length == 0) id = RANDOM_ID;
			
			if(scheduledEvent.type == Settings.ScheduledEvent.Type.Congress)
			{
				EventState state = new EventState();
				state.type = GameEventType.CongressInvitationEvent;
				state.time = scheduledEvent.time;
				AddEvent(state);
			}
			else if(scheduledEvent.type == Settings.ScheduledEvent.Type.Bill)
			{
				EventState state = new EventState();
				state.type = GameEventType.TaskEvent;
				state.time = scheduledEvent.time;
				state.contentId = id;
				state.taskType = TaskType.Bill;
				AddEvent(state);
			}
			else if(scheduledEvent.type == Settings.ScheduledEvent.Type.Diplomacy)
			{
				EventState state = new EventState();
				state.type = GameEventType.TaskEvent;
				state.time = scheduledEvent.time;
				state.contentId = id;
				state.taskType = TaskType.Diplomacy;
				AddEvent(state);
			}
			else if(scheduledEvent.type == Settings.ScheduledEvent.Type.Military)
			{
				EventState state = new EventState();
				state.type = GameEventType.TaskEvent;
				state.time = scheduledEvent.time;
				state.contentId = id;
				state.taskType = TaskType.Military;
				AddEvent(state);
			}
			else if(scheduledEvent.type == Settings.ScheduledEvent.Type.War)
			{
				EventState state = new EventState();
				state.type = GameEventType.WarEvent;
				state.time = scheduledEvent.time;
				AddEvent(state);
			}
			else if(scheduledEvent.type == Settings.ScheduledEvent.Type.Aide)
			{
				EventState state = new EventState();
				state.type = GameEventType.AideEvent;
				state.contentId = scheduledEvent.contentId;
				state.time = scheduledEvent.time;
				AddEvent(state);
			}
		}
	}
	
	/// <summary>
	/// While the gameplay view is inactive or zooming, the event is pushed one timer unit later and
	/// left unfired, so the next timer update retries it once that time has passed.
	/// </summary>
	public void ExecuteEvent(EventState eventState)
	{
		GameplayView view = ViewManager.instance.GetView<GameplayView>();
		
		if(view.gameObject.activeInHierarchy == false || view.isZoomingTo)
		{
			eventState.time += 1;
			UnityEngine.Debug.Log("Delaying event until player exits building!");
			return;
		}
		
		eventState.hasFired = true;
		
		if(eventState.type == GameEventType.AideEvent)
		{
			eventState.isComplete = true;
			
			// The content id holds message keys separated by commas; for example, "A,B" shows two
			// aide messages in turn.
			string[] msg = eventState.contentId.Split(',');
			ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(msg));
		}
		else if(eventState.type == GameEventType.WarEvent)
		{
			eventState.isComplete = true;
			StartWar();
		}
		else if(eventState.type == GameEventType.CongressExpirationEvent)
		{
			eventState.isComplete = true;
			// The expiration event completes the invitation it refers to through otherId, which
			// closes the invitation ResumeTurn would otherwise restore.
			session.GetEvent(eventState.otherId).isComplete = true;
			HideCongressInvitation();
		}
		else if(eventState.type == GameEventType.CongressInvitationEvent)
		{
			// Below maximum agenda support, the invitation stays incomplete until its expiration
			// event fires. At the maximum it is completed at once and replaced by a random bill.
			if(session.agendaSupport < SettingsManager.instance.settings.generalSettings.maxAgendaSupport)
			{
				// set the new congress id
				session.currentCongressInviteId = eventState.id;
				
				// show the invite
				ShowCongressInvitation();
				
				// schedule the expiration (making sure to account for any time used in this timer instance)
				EventState expiredState = new EventState();
				expiredState.type = GameEventType.CongressExpirationEvent;
				expiredState.otherId = eventState.id;
				// Expiry is measured from the timer's current time, not from the event's scheduled
				// time. For example, an invitation firing at 30 s with a 20-second duration
				// expires at 50 s.
				expiredState.time = turnTimer.time + SettingsManager.instance.settings.generalSettings.congressInviteDuration;
				AddEvent(expiredState);
			}
			else
			{
				eventState.isComplete = true;
				AddRandomTask(TaskType.Bill);
			}
		}
		else if(eventState.type == GameEventType.TaskEvent)
		{
			eventState.isComplete = true;
			
			if(eventState.taskType == TaskType.Military)
			{
				// add the military task while at war, otherwise add a random bill or diplomacy task
				if(session.warState == WarState.War)
				{
					if(eventState.contentId == RANDOM_ID)
					{
						AddRandomTask(eventState.taskType);
					}
					else
					{
						AddTaskByID(eventState.contentId);
					}
				}
				else
				{
					// Outside a war, a military event becomes a random bill with probability
					// militaryBillChance, and otherwise a random diplomacy task; its content id is
					// then ignored.
					if(UnityEngine.Random.value < SettingsManager.instance.settings.tasks.militaryBillChance)
					{
						AddRandomTask(TaskType.Bill);
					}
					else
					{
						AddRandomTask(TaskType.Diplomacy);
					}
				} 
			}
			else
			{
				if(eventState.contentId == RANDOM_ID)
				{
					AddRandomTask(eventState.taskType);
				}
				else
				{
					AddTaskByID(eventState.contentId);
				}
			}
		}
	}
	#endregion
}
