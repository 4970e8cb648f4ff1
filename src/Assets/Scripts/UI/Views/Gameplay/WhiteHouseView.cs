/*
 * Runs the White House mail desk. While shown, it takes one task at a time from the session's
 * mailbox and shows it either as a bill (proposal, thumbs and signature) or as diplomacy (content
 * and stamp). Signing scores every policy that is not vetoed and turns the proposal into a law.
 * Vetoing scores the newly vetoed policies, then either fails the task or schedules the revised
 * bill. Signed bills and stamped diplomacy go to the current task or the player's tasks, and then
 * the next mail is drawn. _taskId holds the desk's task; Hide puts it back in the mailbox, sets
 * stats and leaves the building.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.ObjectModel;

public class WhiteHouseView : BaseView
{
	#region Nested types

	/// <summary>
	/// Texts shown in _message when no mail can be drawn. It is serialized so the inspector can
	/// replace the defaults.
	/// </summary>
	[System.Serializable]
	public class StringsContainer
	{
		public string mailboxEmpty = "No mail on the desk.";
		public string queueFull = "Your task list is full. The rest of the mail will wait.";
	}

	#endregion

	#region Inspector fields

	[SerializeField] private LawProposalControl _lawProposal;
	[SerializeField] private SignatureControl _signature;
	[SerializeField] private DiplomacyProposalControl _diplomacyProposal;
	[SerializeField] private DiplomacyContentControl _diplomacyContent;
	[SerializeField] private DiplomacyStampControl _diplomacyStamp;
	[SerializeField] private Text _mailboxCount;
	[SerializeField] private Text _message;
	[SerializeField] private Button _buttonLeave;
	[SerializeField] private StringsContainer _strings;

	#endregion

	#region Members

	// The mail on the desk, taken from the mailbox and not yet sent on.
	private string _taskId;

	#endregion

	#region MonoBehaviour methods

	private void Awake()
	{
		_buttonLeave.onClick.AddListener(HandleLeaveClick);

		_lawProposal.onThumbsUp += HandleVoteChanged;
		_lawProposal.onThumbsDown += HandleVoteChanged;

		_signature.onSignClick += HandleSignClick;
		_signature.onSignComplete += HandleSignComplete;
		_signature.onVetoClick += HandleVetoClick;
		_signature.onVetoComplete += HandleVetoComplete;

		_diplomacyStamp.onPresidentClick += HandlePresidentClick;
		_diplomacyStamp.onSecretaryOfStateClick += HandleSecretaryOfStateClick;
	}

	#endregion

	#region Show and hide

	public override bool Show()
	{
		if(!base.Show())
		{
			return false;
		}

		GameSession session = Game.instance.session;
		// Subscribed only while shown and removed in Hide, so only the visible desk updates its
		// count.
		session.onMailboxQueueChanged += HandleMailboxQueueChanged;

		// While shown, the music plays at the building volume; Hide sets it back to 1 over the
		// same duration.
		Game.instance.SetMusicVolume(SettingsManager.instance.settings.generalSettings.buildingMusicVolume, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration);

		// Cleared before drawing because NextMail sets it. The direct handler call fills the count
		// at once instead of waiting for the next change.
		_taskId = null;
		HandleMailboxQueueChanged(session.mailboxQueue);
		NextMail();
		return true;
	}

	public override bool Hide()
	{
		if(!base.Hide())
		{
			return false;
		}

		GameSession session = Game.instance.session;
		session.onMailboxQueueChanged -= HandleMailboxQueueChanged;

		// mail left on the desk goes back to the mailbox
		if(_taskId != null)
		{
			session.AddMailboxTask(_taskId);
			_taskId = null;
		}

		// Stats are only set here; they reach the server when WebManager.CommitStats sends them.
		if(WebManager.instance.isLoggedIn)
		{
			WebManager.instance.SetStat("Bills Signed Correctly", session.billsSignedCorrectly.ToString());
			WebManager.instance.SetStat("Bills Signed Incorrectly", session.billsSignedIncorrectly.ToString());
			WebManager.instance.SetStat("Bad Policies Vetoed", session.badPoliciesVetoed.ToString());
		}

		Game.instance.LeaveBuilding(true);
		Game.instance.SetMusicVolume(1f, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration);
		return true;
	}

	#endregion

	#region Mail

	private void HideMail()
	{
		_lawProposal.gameObject.SetActive(false);
		_signature.gameObject.SetActive(false);
		_diplomacyProposal.gameObject.SetActive(false);
		_diplomacyContent.gameObject.SetActive(false);
		_diplomacyStamp.gameObject.SetActive(false);
	}

	private void NextMail()
	{
		GameSession session = Game.instance.session;

		// Every control is hidden first, so an empty mailbox or a full queue leaves the desk bare
		// with only the message.
		HideMail();
		_buttonLeave.interactable = true;

		if(session.mailboxQueue.Count == 0)
		{
			_message.text = _strings.mailboxEmpty;
			return;
		}

		// Checks the head of the mailbox before dequeuing, so mail with no free slot stays in the
		// mailbox.
		if(session.GetAvailableSlots(session.mailboxQueue[0]) <= 0)
		{
			_message.text = _strings.queueFull;
			return;
		}

		_message.text = string.Empty;
		_taskId = session.DequeueMailboxTask();
		Game.instance.PlaySwish(0.5f);

		BaseTaskContent content = ContentManager.instance.GetTask(_taskId);

		// Any task type other than Bill is shown as diplomacy.
		if(content.type == TaskType.Bill)
		{
			ShowBill(content as BillTaskContent);
		}
		else
		{
			ShowDiplomacy(content as DiplomacyTaskContent);
		}
	}

	// The signed law or the stamped diplomacy goes to the current task, or to the queue when there is one
	private IEnumerator SendTask_CR()
	{
		OverlayView overlay = ViewManager.instance.GetView<OverlayView>();

		// The waits let the swish and any overlay swap finish before the desk changes; the
		// isSwapping check repeats once per frame.
		yield return new WaitForSeconds(0.5f);

		while(overlay.isSwapping)
		{
			yield return null;
		}

		HideMail();

		GameSession session = Game.instance.session;
		// Taken off the desk before it is handed on, so from here a Hide no longer returns it to
		// the mailbox.
		string taskId = _taskId;
		_taskId = null;

		// With no current task, the mail becomes the current task; otherwise it is added to the
		// player's tasks with position -1.
		if(session.currentTaskId == null)
		{
			session.SetCurrentTask(taskId, TaskLocation.PaperFull);
		}
		else
		{
			session.AddPlayerTask(taskId, -1, TaskLocation.PaperFull);
		}

		yield return new WaitForSeconds(0.1f);

		while(overlay.isSwapping)
		{
			yield return null;
		}

		NextMail();
	}

	#endregion

	#region Bills

	private void ShowBill(BillTaskContent content)
	{
		_lawProposal.gameObject.SetActive(true);
		_lawProposal.SetContent(content);
		_lawProposal.HideFeedback();
		_lawProposal.EnableThumbs();

		_signature.gameObject.SetActive(true);
		UpdateSignature();

		GameSession session = Game.instance.session;

		if(!session.hasSeenBillTutorial)
		{
			session.hasSeenBillTutorial = true;
			ViewManager.instance.GetView<AideView>().Show(new AideView.TextMessage(new string[] { "Aide_BillTutorial" }));
		}
	}

	// Every policy still on the bill has a vote: one thumb of each shown pair is on
	private bool AreAllPoliciesVoted()
	{
		Toggle[] thumbs = _lawProposal.GetComponentsInChildren<Toggle>();
		int voted = 0;

		foreach(Toggle thumb in thumbs)
		{
			if(thumb.isOn)
			{
				voted++;
			}
		}

		// Each policy shows a pair of thumb toggles, so counting the toggles that are on and
		// doubling must give the total. For example, 3 policies give 6 toggles and need 3 on.
		return voted * 2 == thumbs.Length;
	}

	private void UpdateSignature()
	{
		// Veto is offered only when every policy is voted and at least one is vetoed. Sign is
		// offered only when nothing is vetoed and all policies are approved. If neither holds, the
		// signature is Off with both buttons disabled.
		bool anyVetoed = AreAllPoliciesVoted() && _lawProposal.areAnyPolicyVetoed;
		bool allApproved = !anyVetoed && _lawProposal.areAllPoliciesApproved;

		_signature.signButtonEnabled = allApproved;
		_signature.vetoButtonEnabled = anyVetoed;

		if(anyVetoed)
		{
			_signature.SetState(SignatureControl.State.Veto);
		}
		else if(allApproved)
		{
			_signature.SetState(SignatureControl.State.Sign);
		}
		else
		{
			_signature.SetState(SignatureControl.State.Off);
		}
	}

	private void HandleVoteChanged()
	{
		// Ignored when no mail is on the desk or the signature is hidden, as it is while diplomacy
		// is shown.
		if(_taskId == null || !_signature.gameObject.activeInHierarchy)
		{
			return;
		}

		UpdateSignature();
	}

	private void HandleSignClick()
	{
		// Locks leaving, both buttons and the thumbs until onSignComplete, so no second choice can
		// start.
		_buttonLeave.interactable = false;
		_signature.signButtonEnabled = false;
		_signature.vetoButtonEnabled = false;
		_lawProposal.DisableThumbs();
	}

	private void HandleSignComplete()
	{
		StartCoroutine(HandleSignComplete_CR());
	}

	private IEnumerator HandleSignComplete_CR()
	{
		GameSession session = Game.instance.session;
		Settings.ApprovalModifiers.Bills modifiers = SettingsManager.instance.settings.approvalModifiers.bills;
		// _taskId stays set through the waits below, and policy index i in the content matches
		// index i in the state.
		BillTaskContent content = ContentManager.instance.GetTask(_taskId) as BillTaskContent;
		BillTaskState state = session.GetTask(_taskId) as BillTaskState;

		int approval = 0;
		bool hasBadPolicy = false;

		// Policies vetoed earlier are skipped and score nothing. For example, with passGood 2,
		// passBad -3 and passAgendaRelated 1, a bill on the player's issue with one good, one bad
		// and one vetoed policy sums 2 - 3 + 1 = 0.
		for(int i = 0; i < content.policies.Count; i++)
		{
			if(state.policies[i].isVetoed)
			{
				continue;
			}

			if(content.policies[i].type == BillTaskContent.Policy.Type.Good)
			{
				approval += modifiers.passGood;
				_lawProposal.ShowFeedback(i, LawProposalControl.FeedbackType.GoodSign);
			}
			else
			{
				approval += modifiers.passBad;
				hasBadPolicy = true;
				_lawProposal.ShowFeedback(i, LawProposalControl.FeedbackType.BadSign);
			}

			yield return new WaitForSeconds(0.3f);
		}

		if(content.issue == session.issue)
		{
			approval += modifiers.passAgendaRelated;
		}

		// A single signed bad policy counts the whole bill as signed incorrectly.
		if(hasBadPolicy)
		{
			session.billsSignedIncorrectly++;
		}
		else
		{
			session.billsSignedCorrectly++;
		}

		// Approval changes once for the whole bill, after all feedback has shown.
		session.SetApproval(session.approvalRating + approval, true);

		yield return new WaitForSeconds(1f);

		_lawProposal.HideFeedback();
		// When the law animation completes, its callback sends the task on through SendTask_CR.
		_lawProposal.ChangeToLaw(HandleChangeToLawComplete);
	}

	private void HandleChangeToLawComplete()
	{
		StartCoroutine(SendTask_CR());
	}

	private void HandleVetoClick()
	{
		_buttonLeave.interactable = false;
		_signature.signButtonEnabled = false;
		_signature.vetoButtonEnabled = false;
		_lawProposal.DisableThumbs();
	}

	private void HandleVetoComplete()
	{
		StartCoroutine(HandleVetoComplete_CR());
	}

	private IEnumerator HandleVetoComplete_CR()
	{
		GameSession session = Game.instance.session;
		Settings settings = SettingsManager.instance.settings;
		Settings.ApprovalModifiers.Bills modifiers = settings.approvalModifiers.bills;
		BillTaskContent content = ContentManager.instance.GetTask(_taskId) as BillTaskContent;
		BillTaskState state = session.GetTask(_taskId) as BillTaskState;

		int approval = 0;

		for(int i = 0; i < content.policies.Count; i++)
		{
			// Only policies newly marked on the proposal are vetoed, so a returned bill's earlier
			// vetoes are not scored again.
			if(state.policies[i].isVetoed || !_lawProposal.IsPolicyVetoed(i))
			{
				continue;
			}

			state.policies[i].isVetoed = true;

			if(content.policies[i].type == BillTaskContent.Policy.Type.Bad)
			{
				approval += modifiers.vetoBad;
				session.badPoliciesVetoed++;
				_lawProposal.ShowFeedback(i, LawProposalControl.FeedbackType.GoodVeto);
			}
			else
			{
				approval += modifiers.vetoGood;
				_lawProposal.ShowFeedback(i, LawProposalControl.FeedbackType.BadVeto);
			}

			yield return new WaitForSeconds(0.3f);
		}

		session.SetApproval(session.approvalRating + approval, true);

		yield return new WaitForSeconds(1f);

		_lawProposal.HideFeedback();

		// A bill with every policy vetoed fails. Otherwise its vetoes stay in the task state, and
		// it returns after a random delay from updatedBillDelay, counted from the current turn
		// time.
		if(state.allPoliciesVetoed)
		{
			state.state = BaseTaskState.State.Failed;
		}
		else
		{
			// the revised bill comes back to the mailbox later in the turn
			EventState eventState = new EventState();
			eventState.type = GameEventType.TaskEvent;
			eventState.taskType = TaskType.Bill;
			eventState.contentId = _taskId;
			eventState.time = Game.instance.turnTimer.time + settings.generalSettings.updatedBillDelay.random;
			Game.instance.AddEvent(eventState);
		}

		// The vetoed bill leaves the desk without going to the player's tasks, unlike a signed
		// one.
		_taskId = null;
		HideMail();
		Game.instance.PlaySwish(0.5f);

		yield return new WaitForSeconds(0.5f);

		NextMail();
	}

	#endregion

	#region Diplomacy

	private void ShowDiplomacy(DiplomacyTaskContent content)
	{
		_diplomacyProposal.gameObject.SetActive(true);
		_diplomacyContent.gameObject.SetActive(true);
		_diplomacyContent.SetContent(content);
		_diplomacyStamp.gameObject.SetActive(true);
	}

	private void HandlePresidentClick()
	{
		SetDelegate(DiplomacyTaskState.SelectedDelegate.President);
	}

	private void HandleSecretaryOfStateClick()
	{
		SetDelegate(DiplomacyTaskState.SelectedDelegate.SecretaryOfState);
	}

	private void SetDelegate(DiplomacyTaskState.SelectedDelegate selectedDelegate)
	{
		// Leaving is locked because SendTask_CR takes the task off the desk only after its waits.
		_buttonLeave.interactable = false;

		// The chosen delegate is written to the task state before the content is set again and the
		// task is sent on.
		DiplomacyTaskState state = Game.instance.session.GetTask(_taskId) as DiplomacyTaskState;
		state.selectedDelegate = selectedDelegate;
		_diplomacyContent.SetContent(ContentManager.instance.GetTask(_taskId) as DiplomacyTaskContent);

		StartCoroutine(SendTask_CR());
	}

	#endregion

	#region Event handlers

	private void HandleMailboxQueueChanged(ReadOnlyCollection<string> mailbox)
	{
		_mailboxCount.text = mailbox.Count.ToString();
	}

	private void HandleLeaveClick()
	{
		Hide();
	}

	#endregion
}
