/*
 * Runs a modal aide panel that presents messages: lines of text, a military proposal, a war
 * declaration to sign or veto, and a peace notice. Show displays a message at once, or queues it
 * when the panel is open, the player is near a destination, or display is blocked after the turn
 * timer stopped early. Queued messages are drained later by Hide, by the player setting a new
 * destination, or by the timer starting. While the panel is open it pauses the turn timer and
 * disables building clicks. Each message type runs its own chain of speech-bubble and paper
 * callbacks, which ends in Hide.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using Utils;
using System.Collections.Generic;
using Filament.Util;

public class AideView : BaseView
{
	[Serializable]
	public class PapersContainer
	{
		public Transform mount;
		public MilitaryContentControl militaryPrefab;
		public WarContentControl warPrefab;
		public PeaceContentControl peacePrefab;
		public SignatureControl signaturePrefab;
	}

	public enum Expression
	{
		Neutral,
		Disappointed
	}

	public abstract class BaseMessage
	{
		public Action<BaseMessage> onComplete;

		public Expression expression;

		/// <summary>
		/// Checked only when a message is taken off the queue; messages shown straight away skip
		/// this check.
		/// </summary>
		public virtual bool IsStillValid()
		{
			return true;
		}

		/// <summary>
		/// HandleMessage calls this right after the message's content is set up, not when the
		/// player dismisses it.
		/// </summary>
		public virtual void Complete()
		{
			if (onComplete != null)
			{
				onComplete(this);
			}
		}
	}

	public class TextMessage : BaseMessage
	{
		public string[] keys { get; private set; }
		
		public TextMessage(string[] keys)
		{
			this.keys = keys;
		}
	}
	
	public class MilitaryMessage : BaseMessage
	{
		public MilitaryTaskContent content { get; private set; }
		
		public MilitaryMessage(MilitaryTaskContent content)
		{
			this.content = content;
		}
	}
	
	public class WarMessage : BaseMessage
	{
		public WarContent content { get; private set; }
		
		public WarMessage(WarContent content)
		{
			this.content = content;
		}
	}
	
	public class PeaceMessage : BaseMessage
	{
		public DiplomacyTaskContent content { get; private set; }
		
		public PeaceMessage(DiplomacyTaskContent content)
		{
			this.content = content;
		}
	}
	
	[SerializeField]
	private Button _buttonClose;
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private SpeechBubbleControl _speechBubble;
	[SerializeField]
	private PapersContainer _papers;
	[SerializeField]
	private Transform _portraitNeutral;
	[SerializeField]
	private Transform _portraitDisappointed;

	private MilitaryContentControl _militaryControl;
	private WarContentControl _warControl;
	private PeaceContentControl _peaceControl;
	private SignatureControl _signatureControl;
	/// <summary>
	/// Holds the military task from ShowMilitary until DismissMilitary, which needs its id to ready
	/// and assign the task.
	/// </summary>
	private BaseTaskContent _militaryTaskContent;
	private Queue<BaseMessage> _queuedMessages;
	/// <summary>
	/// Set false when a timed turn's timer stops before completing, which queues every later Show
	/// until the timer starts again or Hide drains the queue.
	/// </summary>
	private bool _canShowMessage;
	/// <summary>
	/// Records whether Show stopped the timer, so that Hide_Delay restarts it and resubscribes only
	/// in that case.
	/// </summary>
	private bool _timeWasPaused;

	public int queuedMessageCount
	{
		get { return _queuedMessages.Count; }
	}
	
	private void Awake()
	{
		_militaryControl = Util.Mount(_papers.militaryPrefab, _papers.mount);
		_peaceControl = Util.Mount(_papers.peacePrefab, _papers.mount);
		_warControl = Util.Mount(_papers.warPrefab, _papers.mount);
		_signatureControl = Util.Mount(_papers.signaturePrefab, _papers.mount);
		_signatureControl.onVetoComplete += HandleOnWarVetoComplete;
		_signatureControl.onSignComplete += HandleOnWarSignComplete;
		
		_queuedMessages = new Queue<BaseMessage>();
		_canShowMessage = true;

		Timer timer = Game.instance.turnTimer;
		timer.onComplete += HandleTurnTimerStop;
		// Completion and stop share one handler, which checks for itself whether the timer
		// completed.
		timer.onStop += HandleTurnTimerStop;
		timer.onStart += HandleTurnTimerStart;
		
		// Requires GameplayView and its player to exist when this view awakes.
		ViewManager.instance.GetView<GameplayView>().player.onDestinationSet += HandlePlayerDestinationSet;
	}

	public bool Show(BaseMessage message)
	{
		// A message that cannot be shown now is queued and false is returned; it is shown later
		// through NextQueuedMessage.
		if (gameObject.activeInHierarchy || !_canShowMessage)
		{
			_queuedMessages.Enqueue(message);
			Debug.Log("Queued aide message.");
			return false;
		}

		GameplayView view = ViewManager.instance.GetView<GameplayView>();
		PlayerControl player = view.player;
		if (player.isNearDestination)
		{
			_queuedMessages.Enqueue(message);
			Debug.Log("Player is near destination, queued aide message.");
			return false;
		}

		if (!base.Show())
		{
			return false;
		}

		Timer timer = Game.instance.turnTimer;
		if (timer.active)
		{
			_timeWasPaused = true;
			// The handlers are removed before stopping, so the view's own Stop does not reach
			// HandleTurnTimerStop and block the next message; Hide_Delay adds them back after
			// restarting.
			timer.onComplete -= HandleTurnTimerStop;
			timer.onStop -= HandleTurnTimerStop;
			timer.onStart -= HandleTurnTimerStart;
			Game.instance.turnTimer.Stop();
		}
		else
		{
			_timeWasPaused = false;
		}

		view.DisableAllBuildingClicks();
		
		Game.instance.PlaySwish(0.5f);
		_animator.SetBool("On", true);
		_animator.SetBool("Fader", true);
		// All papers start hidden; each message chain turns on only the one it needs.
		_militaryControl.gameObject.SetActive(false);
		_warControl.gameObject.SetActive(false);
		_peaceControl.gameObject.SetActive (false);
		_signatureControl.gameObject.SetActive(false);
		
		HandleMessage(message);

		return true;
	}

	public override bool Hide()
	{
		// Hide first tries the queue. If a valid message waits, the panel stays open, the bubble
		// is reset and that message is handled without closing.
		BaseMessage message = NextQueuedMessage();
		if (message != null)
		{
			_animator.SetBool("On", true);
			_animator.SetBool("Fader", true);
			_animator.SetBool("SpeechBubble", true);
			_canShowMessage = true;
			_speechBubble.SpeechChange();
			HandleMessage(message);

			return true;
		}

		// Hiding a panel that is already inactive does nothing but still returns true.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(Hide_Delay());
		}
 
		return true;
	}

	private IEnumerator Hide_Delay()
	{
		Game.instance.PlaySwish(0.5f);
		_animator.SetBool("On", false);
		_animator.SetBool("Fader", false);
		_animator.SetBool("SpeechBubble", false);
		_animator.SetBool("Paper/On", false);
		// The 0.3 s wait lets the close animation play before the timer restarts and BaseView.Hide
		// deactivates the object a frame later.
		yield return new WaitForSeconds(0.3f);
		
		if (_timeWasPaused)
		{
			Game.instance.turnTimer.Start();
			Timer timer = Game.instance.turnTimer;
			timer.onComplete += HandleTurnTimerStop;
			timer.onStop += HandleTurnTimerStop;
			timer.onStart += HandleTurnTimerStart;
		}

		ViewManager.instance.GetView<GameplayView>().EnableAllBuildingClicks();

		base.Hide();
	}

	private void HandleMessage(BaseMessage message)
	{
		// Types are matched in order; an unknown subclass shows no content but still sets the
		// portrait and completes.
		if (message is TextMessage)
		{
			ShowMessage((message as TextMessage).keys);
		}
		else if (message is MilitaryMessage)
		{
			ShowMilitary((message as MilitaryMessage).content);
		}
		else if (message is WarMessage)
		{
			ShowWar((message as WarMessage).content);
		}
		else if (message is PeaceMessage)
		{
			ShowPeace ((message as PeaceMessage).content);
		}

		// One portrait is shown for each of the two expression values.
		_portraitDisappointed.gameObject.SetActive(message.expression == Expression.Disappointed);
		_portraitNeutral.gameObject.SetActive(message.expression == Expression.Neutral);

		message.Complete();
	}

	private void HandlePlayerDestinationSet()
	{
		BaseMessage message = NextQueuedMessage();
		if (message != null)
		{
			Show(message);
		}
	}
	
	private void HandleTurnTimerStart(Timer timer)
	{
		_canShowMessage = true;
		BaseMessage message = NextQueuedMessage();
		if (message != null)
		{
			Show(message);
		}
	}

	private void HandleTurnTimerStop(Timer timer)
	{
		GameSession session = Game.instance.session;
		// The turn settings are indexed by currentTurn. A stop on a turn whose duration is -1 or
		// below, or after the timer has completed, leaves messages allowed.
		if (SettingsManager.instance.settings.turns[session.currentTurn].duration > -1 && !Game.instance.turnTimer.complete)
		{
			_canShowMessage = false;
		}
	}
	
	private BaseMessage NextQueuedMessage()
	{
		if (_queuedMessages.Count == 0)
		{
			return null;
		}
		
		BaseMessage message = null;
		// Invalid messages are dropped one by one until a valid message turns up; if the queue
		// runs out, null is returned.
		while (message == null && _queuedMessages.Count > 0)
		{
			message = _queuedMessages.Dequeue();
			if (!message.IsStillValid())
			{
				message = null;
				Debug.Log("Queued aide message no longer valid, discarding.");
			}
		}

		return message;
	}

	private void ShowMessage(string[] keys)
	{
		_animator.SetBool ("SpeechBubble", true);
		_speechBubble.ShowKeys(keys, HandleOnShownAllMessages);
	}

	private void HandleOnShownAllMessages()
	{
		Hide();
	}

	private void ShowMilitary(MilitaryTaskContent content)
	{
		_militaryTaskContent = content;
		_animator.SetBool ("SpeechBubble", true);
		_speechBubble.ShowKeys(new string[] { "Aide_MilitaryProposal" }, HandleOnMilitaryMessageDismissClick);
		_militaryControl.SetContent(content);
		Game.instance.PlayStinger("war_drums");
	}

	private void HandleOnMilitaryMessageDismissClick()
	{
		_militaryControl.gameObject.SetActive(true);
		_animator.SetBool("SpeechBubble", false);
		_animator.SetBool("Paper/On", true);
		_animator.SetBool("CloseButtonOn", true);
		// The listener is added for each showing and removed on click, so the close button only
		// dismisses the paper currently shown.
		_buttonClose.onClick.AddListener(HandleMilitaryDismissClick);
	}

	private void HandleMilitaryDismissClick()
	{
		_buttonClose.onClick.RemoveListener(HandleMilitaryDismissClick);
		_animator.SetBool("CloseButtonOn", false);
		StartCoroutine(DismissMilitary());
	}

	private IEnumerator DismissMilitary()
	{
		_animator.SetBool("SpeechBubble", false);
		_animator.SetBool("On", false);
		_animator.SetBool("Fader", false);
		yield return new WaitForSeconds(0.5f);
		
		GameSession session = Game.instance.session;
		// After the close animation the military task is set to Ready. It becomes the current task
		// if none is set; otherwise it is added to the player's tasks.
		BaseTaskState taskState = session.GetTask(_militaryTaskContent.id);
		taskState.state = BaseTaskState.State.Ready;
		if (session.currentTaskId == null)
		{
			session.SetCurrentTask(_militaryTaskContent.id, TaskLocation.PaperAnnouncement);
		}
		else
		{
			session.AddPlayerTask(_militaryTaskContent.id, -1, TaskLocation.PaperAnnouncement);
		}
		
		yield return new WaitForSeconds(0.1f);
		
		_militaryControl.gameObject.SetActive(false);
		
		Hide();
	}

	private void ShowPeace(DiplomacyTaskContent content)
	{
		_animator.SetBool ("SpeechBubble", true);
		_speechBubble.ShowKeys(new string[] { "Aide_Peace" }, HandleOnPeaceDeclaredMessageDismissed);
	}

	private void HandleOnPeaceDeclaredMessageDismissed()
	{
		_peaceControl.gameObject.SetActive(true);
		_animator.SetBool("SpeechBubble", false);
		_animator.SetBool("Paper/On", true);
		_animator.SetBool("CloseButtonOn", true);
		_buttonClose.onClick.AddListener(HandlePeaceDismissClick);
	}

	private void HandlePeaceDismissClick()
	{
		_buttonClose.onClick.RemoveListener(HandlePeaceDismissClick);
		// Peace is written to the session before Hide and then saved.
		Game.instance.session.warState = WarState.Peace;
		_animator.SetBool("CloseButtonOn", false);
		Hide();
		Game.instance.SaveGame();
	}

	private void ShowWar(WarContent content)
	{
		_animator.SetBool ("SpeechBubble", true);
		_speechBubble.ShowKeys(new string[] { "Aide_WarDeclared" }, HandleOnWarDeclaredMessageDismissed);
		_warControl.SetContent(content);
		// The signature control goes on now and the war paper only when the bubble is dismissed;
		// the outcome arrives through the signature's veto or sign callbacks.
		_signatureControl.gameObject.SetActive(true);
		Game.instance.PlaySFX("war_drums");
	}

	private void HandleOnWarDeclaredMessageDismissed()
	{
		_warControl.gameObject.SetActive(true);
		_animator.SetBool("SpeechBubble", false);
		_animator.SetBool("Paper/On", true);
	}

	private void HandleOnWarVetoComplete()
	{
		StartCoroutine(HandleOnWarVetoComplete_Delay());
	}

	private IEnumerator HandleOnWarVetoComplete_Delay()
	{
		// The veto sequence takes 1 s, then the paper slides off, another 1 s, the controls are
		// hidden, 0.5 s more, and then the veto line is shown.
		yield return new WaitForSeconds(1f);
		_animator.SetBool("Paper/On", false);
		yield return new WaitForSeconds(1f);
		_warControl.gameObject.SetActive(false);
		_signatureControl.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.5f);
		_animator.SetBool("SpeechBubble", true);
		_speechBubble.ShowKeys(new string[] { "Aide_WarDeclaredVeto" }, HandleOnWarVetoMessageDismissed);
	}

	private void HandleOnWarVetoMessageDismissed()
	{
		_animator.SetBool("SpeechBubble", false);
		_animator.SetBool("On", false);
		StartCoroutine(HandleOnWarVetoOverride());
	}

	private IEnumerator HandleOnWarVetoOverride()
	{
		// After a veto the panel is off for 2 s, then comes back with the override lines.
		yield return new WaitForSeconds(2f);
		_animator.SetBool("SpeechBubble", true);
		_animator.SetBool("On", true);
		_speechBubble.ShowKeys(new[] { "Aide_WarDeclaredVetoOverride", "Aide_War" }, HandleOnWarVetoOverrideDismissed);
	}

	private void HandleOnWarVetoOverrideDismissed()
	{
		GameSession session = Game.instance.session;
		// Like HandleOnWarSignedMessageDismissed, this starts the war at turn 1, hides the panel
		// and saves.
		session.warState = WarState.War;
		session.warTurn = 1;
		Hide();
		Game.instance.SaveGame();
	}

	private void HandleOnWarSignComplete()
	{
		StartCoroutine(HandleOnWarSignComplete_Delay());
	}

	private IEnumerator HandleOnWarSignComplete_Delay()
	{
		_animator.SetBool("Paper/On", false);
		yield return new WaitForSeconds(0.1f);
		_warControl.gameObject.SetActive(false);
		_signatureControl.gameObject.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		_animator.SetBool("SpeechBubble", true);
		_speechBubble.ShowKeys(new string[] { "Aide_WarDeclaredSign", "Aide_War" }, HandleOnWarSignedMessageDismissed);
	}

	private void HandleOnWarSignedMessageDismissed()
	{
		GameSession session = Game.instance.session;
		session.warState = WarState.War;
		session.warTurn = 1;
		Hide();
		Game.instance.SaveGame();
	}
}
