/*
 * Runs the inside of a department building, where the player hands the session's current task to
 * that department. Show subscribes to task-change and HUD swap events, sets the portrait and
 * button label, then calls CheckCurrentTask, which sends each department to its own routine that
 * sets the greeting and which buttons work. Delegating, deploying troops or staying out completes
 * the task and starts a coroutine for the outcome: a diplomacy cutscene for the Airport, a
 * newspaper for State and military tasks, and an animated feedback panel for bills. Dismissing the
 * outcome clears the current task after fixed delays. _task, _department, _secrets and _canSave
 * are shared across these steps, and Hide undoes Show's subscriptions.
 */
using UnityEngine;
using UnityEngine.UI;
using Filament.Localization;
using Filament.Util;
using Utils;
using System.Collections;

public class DelegationView : BaseView
{
	/// <summary>
	/// Labels set in the inspector; the delegation pair fills the bill feedback header and the
	/// action-button pair labels the delegate button.
	/// </summary>
	[System.Serializable]
	public class StringsContainer
	{
		public string delegationSuccess = "Successful Delegation!";
		public string delegationFailed = "Unsuccessful Delegation!";
		public string diplomacySuccess = "Successful Diplomacy!";
		public string diplomacyFailed = "Unsuccessful Diplomacy!";
		public string militarySuccess = "Situation Under Control!";
		public string militaryFailed = "Situation Still Unstable!";
		public string actionButtonDelegate = "Delegate";
		public string actionButtonAirport = "Fly Now";
	}

	/// <summary>
	/// One sprite for each department that Show's switch handles.
	/// </summary>
	[System.Serializable]
	public class PortraitContainer
	{
		public Sprite education;
		public Sprite energy;
		public Sprite health;
		public Sprite security;
		public Sprite treasury;
		public Sprite airport;
		public Sprite state;
		public Sprite defense;
	}

	/// <summary>
	/// Main panel widgets; buttonDelegate and the two military buttons are shown as alternative
	/// sets by SwapButtons.
	/// </summary>
	[System.Serializable]
	public class ContentContainer
	{
		public Text header;
		public Text description;
		public Image portraitMount;
		public Text greetings;
		public Button buttonDelegate;
		public Text buttonDelegateText;
		public Button buttonDeployTroops;
		public Button buttonDontGetInvolved;
		public Button buttonLeave;
	}

	/// <summary>
	/// Bill feedback panel; its leave button starts HandleFeedbackDismissed.
	/// </summary>
	[System.Serializable]
	public class FeedbackContainer
	{
		public Button buttonLeave;
		public Text result;
		public Text header;
	}

	/// <summary>
	/// Hidden buttons that only respond in the Airport and must be pressed in the order 1, 2, 3.
	/// </summary>
	[System.Serializable]
	public class SecretContainer
	{
		public Button button1;
		public Button button2;
		public Button button3;
	}

	/// <summary>
	/// The prefab is instantiated once in Awake under paperMount and reused for every military
	/// task.
	/// </summary>
	[System.Serializable]
	public class MilitaryContainer
	{
		public Transform paperMount;
		public MilitaryDeployControl militaryDeployPrefab;
	}

	/// <summary>
	/// Headline panel used for military and State diplomacy outcomes.
	/// </summary>
	[System.Serializable]
	public class NewspaperContainer
	{
		public Text headline;
		public Text subheader;
		public Button buttonContinue;
		public Transform feedbackPositive;
		public Transform feedbackNegative;
	}

	/// <summary>
	/// Each value's integer is used as an index into _newspaperImages, so this order must match the
	/// order of that inspector array.
	/// </summary>
	public enum NewspaperImage
	{
		Army,
		Navy,
		Airforce,
		DontGetInvolved,
		HandShake,
		Shrug
	}

	[SerializeField] private Animator _animator;
	[SerializeField] private PortraitContainer _portraits;
	[SerializeField] private ContentContainer _content;
	[SerializeField] private FeedbackContainer _delegationComplete;
	[SerializeField] private StringsContainer _strings;
	[SerializeField] private SecretContainer _secret;
	[SerializeField] private MilitaryContainer _military;
	[SerializeField] private NewspaperContainer _newspaper;
	/// <summary>
	/// Indexed by (int)NewspaperImage, so it needs an entry for every value that ShowNewspaper is
	/// given.
	/// </summary>
	[SerializeField] private Transform[] _newspaperImages;

	/// <summary>
	/// Start is raised when an outcome begins; end is raised once the task has been cleared after
	/// the newspaper, bill panel or cutscene.
	/// </summary>
	public System.Action onDelegateTaskStart;
	public System.Action onDelegateTaskEnd;
	/// <summary>
	/// Bracket the force picker: start when it opens, end when ShowMilitaryFeedback closes it.
	/// </summary>
	public System.Action onDeployTroopsStart;
	public System.Action onDeployTroopsEnd;

	/// <summary>
	/// Raised after a finished task is cleared, when the view stays open for another one.
	/// </summary>
	public System.Action onPromptNewTask;

	/// <summary>
	/// Listeners are wired once here; _secrets is allocated here and Show only resets its values.
	/// </summary>
	private void Awake()
	{
		_content.buttonDelegate.onClick.AddListener(HandleDelegateClick);
		_content.buttonLeave.onClick.AddListener(HandleLeaveClick);
		_delegationComplete.buttonLeave.onClick.AddListener(HandleFeedbackDismissed);

		// The returned control is kept for the whole life of the view; its two events drive the
		// force selection flow.
		_militaryDeployControl = Utils.Util.Mount<MilitaryDeployControl>(_military.militaryDeployPrefab, _military.paperMount);
		_militaryDeployControl.onForceAssigned += HandleForceAssigned;
		_militaryDeployControl.onForceSelected += HandleForceSelected;

		_secrets = new bool[3];

		_secret.button1.onClick.AddListener(HandleSecret1Click);
		_secret.button2.onClick.AddListener(HandleSecret2Click);
		_secret.button3.onClick.AddListener(HandleSecret3Click);

		_content.buttonDeployTroops.onClick.AddListener(HandleDeployTroopsClick);
		_content.buttonDontGetInvolved.onClick.AddListener(HandleDontGetInvolvedClick);

		_newspaper.buttonContinue.onClick.AddListener(HandleNewspaperDismissed);
	}

	/// <summary>
	/// Cached state of the current task; the outcome coroutines read _task.id after the session has
	/// completed the task.
	/// </summary>
	private BaseTaskState _task;
	/// <summary>
	/// Id of a war-ending diplomacy task, held until the next turn timer start, when EndWar runs.
	/// </summary>
	private string _peaceTreatyTaskId;
	private DepartmentType _department;
	private bool[] _secrets;
	/// <summary>
	/// Set once the player takes any delegate or military action during this visit; Hide uses it to
	/// decide whether to upload stats and passes it to LeaveBuilding.
	/// </summary>
	private bool _canSave;

	private MilitaryDeployControl _militaryDeployControl;

	/// <summary>
	/// Opens the view for one department. Subscriptions made here must be balanced by Hide.
	/// </summary>
	public void Show(DepartmentType department)
	{
		// A second Show while already visible returns before subscribing, so handlers are never
		// added twice.
		if(gameObject.activeSelf)
		{
			return;
		}

		base.Show();

		GameSession session = Game.instance.session;
		session.onCurrentTaskChanged += HandleCurrentTaskChanged;
		HudView hudView = ViewManager.instance.GetView<HudView>();
		hudView.onTaskSwapStart += HandleTaskSwapStart;
		hudView.onTaskSwapEnd += HandleTaskSwapEnd;

		Game.instance.SetMusicVolume(SettingsManager.instance.settings.generalSettings.buildingMusicVolume, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration);

		// Secret progress is per visit, so the sequence has to be finished within one stay.
		_secrets[0] = false;
		_secrets[1] = false;
		_secrets[2] = false;

		_canSave = false;

		// Starts in the bill layout; for Defense, CheckCurrentTask may then swap to the military
		// buttons.
		_content.buttonDelegate.gameObject.SetActive(true);
		_content.buttonDeployTroops.gameObject.SetActive(false);
		_content.buttonDontGetInvolved.gameObject.SetActive(false);
		
		_department = department;
		// entry = true picks the first-visit greeting keys instead of the "another task" ones.
		CheckCurrentTask(true);

		// The key is built from the enum name, e.g. Health gives "Instructions_Health"; the same
		// title is reused in the bill feedback text.
		HelpContent helpContent = ContentManager.instance.GetHelp("Instructions_" + _department.ToString());
		_content.header.text = helpContent.title;
		_content.description.text = helpContent.content;

		// Only the Airport gets the airport label on the delegate button.
		switch(_department)
		{
			case DepartmentType.Education:
			_content.portraitMount.sprite = _portraits.education;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			case DepartmentType.Energy:
			_content.portraitMount.sprite = _portraits.energy;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			case DepartmentType.Health:
			_content.portraitMount.sprite = _portraits.health;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			case DepartmentType.Security:
			_content.portraitMount.sprite = _portraits.security;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			case DepartmentType.Treasury:
			_content.portraitMount.sprite = _portraits.treasury;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			case DepartmentType.State:
			_content.portraitMount.sprite = _portraits.state;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			case DepartmentType.Airport:
			_content.portraitMount.sprite = _portraits.airport;
			_content.buttonDelegateText.text = _strings.actionButtonAirport;
			break;

			case DepartmentType.Defense:
			_content.portraitMount.sprite = _portraits.defense;
			_content.buttonDelegateText.text = _strings.actionButtonDelegate;
			break;

			// A department not listed keeps the portrait and label from the previous Show.
			default:
			Debug.Log("Department type not supported!");
			break;
		}
	}

	/// <summary>
	/// Does nothing further if base.Hide refuses, so unsubscribing happens only on a real hide.
	/// </summary>
	public override bool Hide()
	{
		if(!base.Hide())
		{
			return false;
		}

		GameSession session = Game.instance.session;
		session.onCurrentTaskChanged -= HandleCurrentTaskChanged;
		HudView hudView = ViewManager.instance.GetView<HudView>();
		hudView.onTaskSwapStart -= HandleTaskSwapStart;
		hudView.onTaskSwapEnd -= HandleTaskSwapEnd;

		// Uploads running session totals, not counts for this visit, and only if an action was
		// taken and the user is logged in.
		if(_canSave && WebManager.instance.isLoggedIn)
		{
			WebManager.instance.SetStat("Laws Delegated Correctly", session.lawsDelegatedCorrectly.ToString());
			WebManager.instance.SetStat("Laws Delegated Incorrectly", session.lawsDelegatedIncorrectly.ToString());
			WebManager.instance.SetStat("Correct Military Actions", session.correctMilitaryActions.ToString());
			WebManager.instance.SetStat("Incorrect Military Actions", session.incorrectMilitaryActions.ToString());
			WebManager.instance.SetStat("Diplomatic Missions", session.diplomaciesAsPresident.ToString());
		}

		Game.instance.LeaveBuilding(_canSave);
		// Music returns to full volume over the same duration used to lower it in Show.
		Game.instance.SetMusicVolume(1f, SettingsManager.instance.settings.generalSettings.buildingMusicVolumeDuration);
		return true;
	}

	/// <summary>
	/// Locks every button while the HUD swaps tasks; the guard skips the work while the view is
	/// inactive.
	/// </summary>
	private void HandleTaskSwapStart()
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		_content.buttonDelegate.interactable = false;
		_content.buttonDeployTroops.interactable = false;
		_content.buttonDontGetInvolved.interactable = false;
		_content.buttonLeave.interactable = false;
	}

	/// <summary>
	/// Only Leave is restored; the action buttons get their state from CheckCurrentTask when the
	/// task changes.
	/// </summary>
	private void HandleTaskSwapEnd()
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		_content.buttonLeave.interactable = true;
	}

	private void HandleLeaveClick()
	{
		Hide();
	}

	private void HandleNewspaperDismissed()
	{
		StartCoroutine(HandleNewspaperDismissed_CR());
	}

	/// <summary>
	/// Timeline: hide the newspaper, wait 0.5 s, clear the current task, wait 1 s, then unlock the
	/// leave buttons and raise onDelegateTaskEnd.
	/// </summary>
	private IEnumerator HandleNewspaperDismissed_CR()
	{
		_animator.SetBool("Newspaper/On", false);
		_animator.SetBool("DarkOverlay", false);
		Game.instance.PlaySwish(0.5f);

		yield return new WaitForSeconds(0.5f);
		Game.instance.session.SetCurrentTask(null);
		yield return new WaitForSeconds(1f);

		_content.buttonLeave.interactable = true;
		_delegationComplete.buttonLeave.interactable = true;

		if(onDelegateTaskEnd != null)
		{
			onDelegateTaskEnd();
		}
	}

	/// <summary>
	/// Text goes through ParseString and is uppercased. Every image is hidden before the chosen one
	/// is shown, so exactly one is visible, and success picks one of the two feedback marks.
	/// </summary>
	private void ShowNewspaper(string headline, string subheader, NewspaperImage image, bool success)
	{
		_newspaper.headline.text = Game.instance.ParseString(headline).ToUpper();
		_newspaper.subheader.text = Game.instance.ParseString(subheader).ToUpper();
		_animator.SetBool("Newspaper/On", true);
		_animator.SetBool("DarkOverlay", true);

		foreach(Transform t in _newspaperImages)
		{
			t.gameObject.SetActive(false);
		}

		Game.instance.PlaySwish(0.5f);
		// Example: NewspaperImage.Navy is 1, so the second array element is shown.
		_newspaperImages[(int)image].gameObject.SetActive(true);
		_newspaper.feedbackPositive.gameObject.SetActive(success);
		_newspaper.feedbackNegative.gameObject.SetActive(!success);
	}

	// Content things
	private void CheckCurrentTask(bool entry)
	{
		_militaryDeployControl.gameObject.SetActive(false);

		if(_department == DepartmentType.Airport)
		{
			CheckCurrentTask_Airport(entry);
		}
		else if(_department == DepartmentType.State)
		{
			CheckCurrentTask_State(entry);
		}
		else if(_department == DepartmentType.Defense)
		{
			CheckCurrentTask_Defense(entry);
		}
		else
		{
			CheckCurrentTask_Generic(entry);
		}
	}

	/// <summary>
	/// Defense takes both bills and military tasks, so besides text and interactability it also
	/// picks which button set is visible.
	/// </summary>
	private void CheckCurrentTask_Defense(bool entry)
	{
		GameSession session = Game.instance.session;

		if(session.currentTaskId == null)
		{
			if(entry)
			{
				_content.greetings.text = Game.instance.GetString("Department_DefenseNoTask");
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_GenericDelegateAnother");
			}

			_content.buttonDelegate.interactable = false;
			// SwapButtons runs only when the visible set differs from the one needed, judged by
			// whether the delegate button is active.
			if(!_content.buttonDelegate.gameObject.activeInHierarchy)
			{
				StartCoroutine(SwapButtons(true));
			}
		}
		else
		{
			// Refreshes the cached task each time a task is present.
			_task = session.GetTask(session.currentTaskId);

			if(_task.type == TaskType.Bill)
			{
				if(entry)
				{
					_content.greetings.text = Game.instance.GetString("Department_GenericGreeting");
				}
				else
				{
					_content.greetings.text = Game.instance.GetString("Department_GenericAnotherLaw");
				}

				_content.buttonDelegate.interactable = true;
				if(!_content.buttonDelegate.gameObject.activeInHierarchy)
				{
					StartCoroutine(SwapButtons(true));
				}
			}
			else if(_task.type == TaskType.Military)
			{
				if(entry)
				{
					_content.greetings.text = Game.instance.GetString("Department_DefenseGreeting");
				}
				else
				{
					_content.greetings.text = Game.instance.GetString("Department_DefenseAnotherMilitary");
				}

				// A military task cannot be delegated; it is answered with Deploy Troops or Don't
				// Get Involved.
				_content.buttonDelegate.interactable = false;
				_content.buttonDeployTroops.interactable = true;
				_content.buttonDontGetInvolved.interactable = true;
				if(_content.buttonDelegate.gameObject.activeInHierarchy)
				{
					StartCoroutine(SwapButtons(false));
				}
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_DefenseWontDelegate");
				_content.buttonDelegate.interactable = false;

				if(!_content.buttonDelegate.gameObject.activeInHierarchy)
				{
					StartCoroutine(SwapButtons(true));
				}
			}
		}
	}

	/// <summary>
	/// Triggers the change animation and switches visibility 0.1 s later; isBill true shows only
	/// Delegate, false shows only the two military buttons.
	/// </summary>
	private IEnumerator SwapButtons(bool isBill)
	{
		_animator.SetTrigger("Button/Change");

		yield return new WaitForSeconds(0.1f);

		_content.buttonDelegate.gameObject.SetActive(isBill);
		_content.buttonDeployTroops.gameObject.SetActive(!isBill);
		_content.buttonDontGetInvolved.gameObject.SetActive(!isBill);
	}

	/// <summary>
	/// The Airport accepts a diplomacy task only when the President is the selected delegate; the
	/// greeting fills [taskLocation] with the dignitary's location.
	/// </summary>
	private void CheckCurrentTask_Airport(bool entry)
	{
		GameSession session = Game.instance.session;

		if(session.currentTaskId == null)
		{
			if(entry)
			{
				_content.greetings.text = Game.instance.GetString("Department_AirportNoTask");
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_GenericDelegateAnother");
			}

			_content.buttonDelegate.interactable = false;
		}
		else
		{
			_task = session.GetTask(session.currentTaskId);

			if(_task.type == TaskType.Diplomacy)
			{
				DiplomacyTaskState state = _task as DiplomacyTaskState;

				if(state.selectedDelegate == DiplomacyTaskState.SelectedDelegate.President)
				{
					DiplomacyTaskContent content = ContentManager.instance.GetTask(_task.id) as DiplomacyTaskContent;

					if(entry)
					{
						_content.greetings.text = Game.instance.GetString("Department_AirportGreeting").Replace("[taskLocation]", content.dignitaryLocation);
					}
					else
					{
						_content.greetings.text = Game.instance.GetString("Department_AirportAnotherDiplomacy").Replace("[taskLocation]", content.dignitaryLocation);
					}

					_content.buttonDelegate.interactable = true;
				}
				else
				{
					_content.greetings.text = Game.instance.GetString("Department_AirportAssignedToSoS");
					_content.buttonDelegate.interactable = false;
				}
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_AirportWontDelegate");
				_content.buttonDelegate.interactable = false;
			}
		}
	}

	/// <summary>
	/// Mirrors the Airport rule, but accepts the diplomacy task only when the Secretary of State is
	/// selected.
	/// </summary>
	private void CheckCurrentTask_State(bool entry)
	{
		GameSession session = Game.instance.session;

		if(session.currentTaskId == null)
		{
			if(entry)
			{
				_content.greetings.text = Game.instance.GetString("Department_StateNoTask");
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_GenericDelegateAnother");
			}

			_content.buttonDelegate.interactable = false;
		}
		else
		{
			_task = session.GetTask(session.currentTaskId);

			if(_task.type == TaskType.Diplomacy)
			{
				DiplomacyTaskState state = _task as DiplomacyTaskState;

				if(state.selectedDelegate == DiplomacyTaskState.SelectedDelegate.SecretaryOfState)
				{
					if(entry)
					{
						_content.greetings.text = Game.instance.GetString("Department_StateGreeting");
					}
					else
					{
						_content.greetings.text = Game.instance.GetString("Department_StateAnotherDiplomacy");
					}

					_content.buttonDelegate.interactable = true;
				}
				else
				{
					_content.greetings.text = Game.instance.GetString("Department_StateAssignedToPresident");
					_content.buttonDelegate.interactable = false;
				}
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_StateWontDelegate");
				_content.buttonDelegate.interactable = false;
			}
		}
	}

	/// <summary>
	/// Every other department accepts only bills.
	/// </summary>
	private void CheckCurrentTask_Generic(bool entry)
	{
		GameSession session = Game.instance.session;

		if(session.currentTaskId == null)
		{
			if(entry)
			{
				_content.greetings.text = Game.instance.GetString("Department_GenericNoTask");
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_GenericDelegateAnother");
			}

			_content.buttonDelegate.interactable = false;
		}
		else
		{
			_task = session.GetTask(session.currentTaskId);

			if(_task.type == TaskType.Bill)
			{
				if(entry)
				{
					_content.greetings.text = Game.instance.GetString("Department_GenericGreeting");
				}
				else
				{
					_content.greetings.text = Game.instance.GetString("Department_GenericAnotherLaw");
				}

				_content.buttonDelegate.interactable = true;
			}
			else
			{
				_content.greetings.text = Game.instance.GetString("Department_GenericWontDelegate");
				_content.buttonDelegate.interactable = false;
			}
		}
	}

	// Event handlers
	private void HandleCurrentTaskChanged(string taskId, TaskLocation? location)
	{
		if(!gameObject.activeInHierarchy)
		{
			return;
		}

		_content.buttonDelegate.interactable = false;
		_content.buttonDeployTroops.interactable = false;
		_content.buttonDontGetInvolved.interactable = false;
		_content.buttonLeave.interactable = false;

		_animator.SetTrigger("SpeechChange");
		CheckCurrentTask(false);
	}

	/// <summary>
	/// Guards against having no task, marks the visit as saveable and defers the real work to a
	/// coroutine.
	/// </summary>
	private void HandleDelegateClick()
	{
		if(Game.instance.session.currentTaskId == null)
		{
			Debug.Log("No active task to delegate!");
			return;
		}

		if(onDelegateTaskStart != null)
		{
			onDelegateTaskStart();
		}

		_canSave = true;
		StartCoroutine(HandleDelegateClick_Delay());
	}

	private IEnumerator HandleDelegateClick_Delay()
	{
		// Waits until the end of the frame before locking the buttons and branching on the
		// department.
		yield return new WaitForEndOfFrame();

		_content.buttonDelegate.interactable = false;
		_content.buttonLeave.interactable = false;
		Game.instance.PlaySwish(0.5f);

		GameSession session = Game.instance.session;

		if(_department == DepartmentType.Airport)
		{
			// The Airport completes the task, waits 0.5 s, then plays the cutscene;
			// HandleDiplomacyCutsceneComplete takes over when the cutscene's onHide fires.
			session.CompleteCurrentTask();
			yield return new WaitForSeconds(0.5f);

			DiplomacyCutsceneView cutscene = ViewManager.instance.GetView<DiplomacyCutsceneView>();
			cutscene.onHide += HandleDiplomacyCutsceneComplete;
			DiplomacyTaskContent content = ContentManager.instance.GetTask(_task.id) as DiplomacyTaskContent;
			// The secret flag is true only if all three secret buttons were pressed in order
			// during this visit.
			cutscene.Show(content, _secrets[0] && _secrets[1] && _secrets[2]);
			// Paired with EnableGraphicsInViews in HandleDiplomacyCutsceneComplete.
			Game.instance.DisableGraphicsInViews(cutscene);

			// Cleared after use, so the next delegation needs the whole sequence again.
			_secrets[0] = false;
			_secrets[1] = false;
			_secrets[2] = false;
			// A war-ending mission defers EndWar to the next turn timer start through a one-shot
			// handler.
			if(content.endWar)
			{
				_peaceTreatyTaskId = _task.id;
				Game.instance.turnTimer.onStart += HandleShowPeaceTreaty;
			}
		}
		else if(_department == DepartmentType.State)
		{
			// State shows a newspaper outcome; content is read right away from the cached _task.
			session.CompleteCurrentTask();
			StartCoroutine(ShowStateFeedback());
			DiplomacyTaskContent content = ContentManager.instance.GetTask(_task.id) as DiplomacyTaskContent;
			if(content.endWar)
			{
				_peaceTreatyTaskId = _task.id;
				Game.instance.turnTimer.onStart += HandleShowPeaceTreaty;
			}
		}
		else
		{
			// Every other department goes through the bill feedback panel.
			session.CompleteCurrentTask();
			StartCoroutine(ShowBillFeedback());
		}
	}

	/// <summary>
	/// Removes itself before acting, so EndWar runs once for each subscription.
	/// </summary>
	private void HandleShowPeaceTreaty(Timer timer)
	{
		Game.instance.turnTimer.onStart -= HandleShowPeaceTreaty;
		Game.instance.EndWar(_peaceTreatyTaskId);
	}

	/// <summary>
	/// Counts as choosing NoIntervention; the force picker is inactive, so ShowMilitaryFeedback
	/// skips its closing steps.
	/// </summary>
	private void HandleDontGetInvolvedClick()
	{
		_canSave = true;
		_content.buttonLeave.interactable = false;
		_content.buttonDeployTroops.interactable = false;
		_content.buttonDontGetInvolved.interactable = false;
		Game.instance.session.CompleteCurrentTask();

		StartCoroutine(ShowMilitaryFeedback(MilitaryTaskContent.ArmedForce.NoIntervention));

		if(onDelegateTaskStart != null)
		{
			onDelegateTaskStart();
		}
	}

	/// <summary>
	/// Locks the buttons, prompts for a force and opens the picker through a coroutine.
	/// </summary>
	private void HandleDeployTroopsClick()
	{
		_canSave = true;
		_animator.SetTrigger("SpeechChange");
		_content.greetings.text = Game.instance.GetString("Department_DefenseSelectForce");
		_content.buttonLeave.interactable = false;
		_content.buttonDeployTroops.interactable = false;
		_content.buttonDontGetInvolved.interactable = false;

		StartCoroutine(HandleDeployTroopsClick_CR());
	}

	/// <summary>
	/// After 0.4 s the picker is activated and given this task's MilitaryTaskContent through the
	/// MilitaryContentControl on the same object.
	/// </summary>
	private IEnumerator HandleDeployTroopsClick_CR()
	{
		if(onDeployTroopsStart != null)
		{
			onDeployTroopsStart();
		}
		_animator.SetBool("Button/On", false);
		Game.instance.PlaySwish(0.5f);

		yield return new WaitForSeconds(0.4f);
		_militaryDeployControl.gameObject.SetActive(true);
		_militaryDeployControl.GetComponent<MilitaryContentControl>().SetContent(ContentManager.instance.GetTask(_task.id) as MilitaryTaskContent);
		_militaryDeployControl.ShowForceControls();
	}

	/// <summary>
	/// Shows the force's description, e.g. Navy reads the key "ArmedForce_NavyDescription".
	/// </summary>
	private void HandleForceSelected(MilitaryTaskContent.ArmedForce force)
	{
		_animator.SetTrigger("SpeechChange");
		_content.greetings.text = Game.instance.GetString("ArmedForce_" + force.ToString() + "Description");
	}

	private void HandleForceAssigned(MilitaryTaskContent.ArmedForce force)
	{
		StartCoroutine( ShowMilitaryFeedback(force));
	}

	/// <summary>
	/// If the picker is open it is closed over 0.5 s first. Then the task is completed and, 0.5 s
	/// later, the outcome is judged and shown.
	/// </summary>
	private IEnumerator ShowMilitaryFeedback(MilitaryTaskContent.ArmedForce assignedForce)
	{
		if(_militaryDeployControl.gameObject.activeInHierarchy)
		{
			_militaryDeployControl.HideForceControls();
			yield return new WaitForSeconds(0.5f);

			_animator.SetBool("Button/On", true);
			_militaryDeployControl.gameObject.SetActive(false);

			if(onDeployTroopsEnd != null)
			{
				onDeployTroopsEnd();
			}
		}

		Game.instance.session.CompleteCurrentTask();

		Game.instance.PlaySwish(0.5f);
		if(onDelegateTaskStart != null)
		{
			onDelegateTaskStart();
		}
		yield return new WaitForSeconds(0.5f);

		GameSession session = Game.instance.session;
		MilitaryTaskContent content = ContentManager.instance.GetTask(_task.id) as MilitaryTaskContent;
		NewspaperImage image = NewspaperImage.Army;

		// Army and Marines share the army picture, Navy and CoastGuard share the navy one; any
		// force not listed keeps the Army default.
		switch(assignedForce)
		{
			case MilitaryTaskContent.ArmedForce.Army:
			case MilitaryTaskContent.ArmedForce.Marines:
			image = NewspaperImage.Army;
			break;

			case MilitaryTaskContent.ArmedForce.Navy:
			case MilitaryTaskContent.ArmedForce.CoastGuard:
			image = NewspaperImage.Navy;
			break;

			case MilitaryTaskContent.ArmedForce.Airforce:
			image = NewspaperImage.Airforce;
			break;

			case MilitaryTaskContent.ArmedForce.NoIntervention:
			image = NewspaperImage.DontGetInvolved;
			break;
		}

		// Correct when the chosen force is in the task's list; e.g. a list of {Navy, CoastGuard}
		// with CoastGuard chosen succeeds and shows the navy picture.
		if(content.armedForces.Contains(assignedForce))
		{
			Game.instance.PlayStinger("trumpet_stinger");

			// Staying out successfully uses fixed localized strings instead of the task's success
			// paper.
			string headline = assignedForce == MilitaryTaskContent.ArmedForce.NoIntervention ? Game.instance.GetString("Department_DefenseNoInterventionSuccessHeadline") : Game.instance.ParseString(content.successPaper.headline);
			string subheader = assignedForce == MilitaryTaskContent.ArmedForce.NoIntervention ? Game.instance.GetString("Department_DefenseNoInterventionSuccessSubheader") : Game.instance.ParseString(content.successPaper.subheader);
			// [thisMilitaryBranch] becomes the localized title, e.g. key
			// "ArmedForce_CoastGuardTitle".
			subheader = subheader.Replace("[thisMilitaryBranch]", LocalizationManager.instance.GetString("ArmedForce_" + assignedForce.ToString() + "Title"));
			ShowNewspaper(headline, subheader, image, true);
			// Counters and war progress change at once; approval follows 1 s later, after the
			// newspaper is up.
			session.correctMilitaryActions++;
			session.endWarProgress += SettingsManager.instance.settings.warSettings.militaryCompleted;

			yield return new WaitForSeconds(1f);
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.approvalModifiers.military.militaryCompleted, true);
		}
		else
		{
			Game.instance.PlayStinger("sad_horn_stinger");

			// The first listed force is named as the correct one, so armedForces needs at least
			// one entry when this branch runs.
			MilitaryTaskContent.ArmedForce correctForce = content.armedForces[0];
			string headline = Game.instance.ParseString(content.failPaper.headline);
			string subheader = Game.instance.ParseString(content.failPaper.subheader)
				.Replace("[thisMilitaryBranch]", LocalizationManager.instance.GetString("ArmedForce_" + assignedForce.ToString() + "Title"))
				.Replace("[correctMilitaryBranch]", LocalizationManager.instance.GetString("ArmedForce_" + correctForce.ToString() + "Title"));
			ShowNewspaper(headline, subheader, image, false);
			session.incorrectMilitaryActions++;
			session.endWarProgress += SettingsManager.instance.settings.warSettings.militaryFailed;

			yield return new WaitForSeconds(1f);
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.approvalModifiers.military.militaryFailed, true);
		}
	}

	/// <summary>
	/// Runs once per cutscene because it unsubscribes itself. It counts the presidential mission,
	/// clears the task and restores view graphics.
	/// </summary>
	private void HandleDiplomacyCutsceneComplete(BaseView view)
	{
		view.onHide -= HandleDiplomacyCutsceneComplete;

		GameSession session = Game.instance.session;
		session.diplomaciesAsPresident++;
		session.correctDiplomacies++;
		session.SetCurrentTask(null);
		_content.buttonLeave.interactable = true;

		Timer turnTimer = Game.instance.turnTimer;
		Game.instance.EnableGraphicsInViews();

		// When the turn timer's time equals its duration, the view closes itself: it hides,
		// deactivates and raises onHide. Otherwise it refreshes for another task.
		if(turnTimer.time == turnTimer.duration)
		{
			Hide();
			gameObject.SetActive(false);

			if(onHide != null)
			{
				onHide(this);
			}
		}
		else
		{
			CheckCurrentTask(false);
			// Started after CheckCurrentTask so that, 0.25 s later, its text replaces the greeting
			// just set.
			StartCoroutine(WelcomeBackText());

			if(onPromptNewTask != null)
			{
				onPromptNewTask();
			}
		}

		// Raised in both branches.
		if(onDelegateTaskEnd != null)
		{
			onDelegateTaskEnd();
		}
	}

	private IEnumerator WelcomeBackText()
	{
		yield return new WaitForSeconds(0.25f);
		_content.greetings.text = Game.instance.GetString("Department_AirportDelegateAnother");
	}

	/// <summary>
	/// Success when the mission is not president-only, or is president-only and the President was
	/// selected. E.g. presidentOnly with SecretaryOfState selected fails and shows the Shrug
	/// picture.
	/// </summary>
	private IEnumerator ShowStateFeedback()
	{
		Game.instance.session.CompleteCurrentTask();

		if(onDelegateTaskStart != null)
		{
			onDelegateTaskStart();
		}
		yield return new WaitForSeconds(0.5f);

		GameSession session = Game.instance.session;

		DiplomacyTaskContent content = ContentManager.instance.GetTask(_task.id) as DiplomacyTaskContent;
		DiplomacyTaskState state = session.GetTask(_task.id) as DiplomacyTaskState;

		if((content.presidentOnly && state.selectedDelegate == DiplomacyTaskState.SelectedDelegate.President) || !content.presidentOnly)
		{
			Game.instance.PlayStinger("trumpet_stinger");

			string headline = Game.instance.ParseString(content.successPaper.headline);
			string subheader = Game.instance.ParseString(content.successPaper.subheader).Replace("[dignitaryName]", content.dignitaryName);
			ShowNewspaper(headline, subheader, NewspaperImage.HandShake, true);

			// War progress changes only for missions whose warState is War.
			if(content.warState == WarState.War)
			{
				session.endWarProgress += SettingsManager.instance.settings.warSettings.diplomacyCompletedState;
			}

			yield return new WaitForSeconds(1f);
			// Approval and the diplomacy counter are updated 1 s after the newspaper appears.
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.approvalModifiers.diplomacy.delegateSuccessState, true);
			session.correctDiplomacies++;
		}
		else
		{
			Game.instance.PlayStinger("sad_horn_stinger");

			string headline = Game.instance.ParseString(content.failPaper.headline);
			string subheader = Game.instance.ParseString(content.failPaper.subheader);
			ShowNewspaper(headline, subheader, NewspaperImage.Shrug, false);

			if(content.warState == WarState.War)
			{
				session.endWarProgress += SettingsManager.instance.settings.warSettings.diplomacyFailed;
			}

			yield return new WaitForSeconds(1f);
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.approvalModifiers.diplomacy.delegateFail, true);
			session.incorrectDiplomacies++;
		}
	}

	/// <summary>
	/// After 0.5 s it shows an interim "Delegated!" panel, then compares the bill's department with
	/// this one. DelegatePanel 1 plays the positive animation and 2 the negative one;
	/// HandleUpdateFeedbackText writes the final text when that state is entered.
	/// </summary>
	private IEnumerator ShowBillFeedback()
	{
		Game.instance.PlaySwish(0.5f);
		yield return new WaitForSeconds(0.5f);
		HelpContent helpContent = ContentManager.instance.GetHelp("Instructions_" + _department.ToString());

		_delegationComplete.header.text = "Delegated!";
		// [thisDept] is filled with this department's help title.
		_delegationComplete.result.text = Game.instance.GetString("Department_DelegateProgress").Replace("[thisDept]", helpContent.title);

		BillTaskContent content = ContentManager.instance.GetTask(_task.id) as BillTaskContent;
		GameSession session = Game.instance.session;

		if(content.department == _department)
		{
			session.lawsDelegatedCorrectly++;
			// The handler removes itself on its first call, so each delegation adds exactly one
			// subscription.
			StateListener.Find(_animator, "Positive").onStateEnter += HandleUpdateFeedbackText;
			_animator.SetInteger("DelegatePanel", 1);
		}
		else
		{
			session.lawsDelegatedIncorrectly++;
			StateListener.Find(_animator, "Negative").onStateEnter += HandleUpdateFeedbackText;
			_animator.SetInteger("DelegatePanel", 2);
		}

		yield return new WaitForSeconds(0.25f);
		Game.instance.PlaySFX("cartoon_wal2");
	}

	/// <summary>
	/// Repeats ShowBillFeedback's comparison to pick the text, stinger and approval change. E.g. a
	/// Health bill sent to Energy puts Energy's title in [thisDept], Health's in [correctDept], and
	/// adds delegateFail to approval.
	/// </summary>
	private void HandleUpdateFeedbackText(StateListener listener)
	{
		listener.onStateEnter -= HandleUpdateFeedbackText;

		BillTaskContent content = ContentManager.instance.GetTask(_task.id) as BillTaskContent;
		GameSession session = Game.instance.session;
		HelpContent helpContent = ContentManager.instance.GetHelp("Instructions_" + _department.ToString());

		if(content.department == _department)
		{
			Game.instance.PlayStinger("trumpet_stinger");
			_delegationComplete.header.text = _strings.delegationSuccess;
			_delegationComplete.result.text = Game.instance.GetString("Department_DelegateBillSuccess").Replace("[thisDept]", helpContent.title);
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.approvalModifiers.bills.delegateSuccess, true);
		}
		else
		{
			HelpContent correctHelpContent = ContentManager.instance.GetHelp("Instructions_" + content.department.ToString());
			Game.instance.PlayStinger("sad_horn_stinger");
			_delegationComplete.header.text = _strings.delegationFailed;
			_delegationComplete.result.text = Game.instance.GetString("Department_DelegateBillFail").Replace("[thisDept]", helpContent.title).Replace("[correctDept]", correctHelpContent.title);
			session.SetApproval(session.approvalRating + SettingsManager.instance.settings.approvalModifiers.bills.delegateFail, true);
		}
	}

	private void HandleFeedbackDismissed()
	{
		StartCoroutine(HandleFeedbackDismissed_CR());
	}

	/// <summary>
	/// Timeline: end of frame, lock the buttons and set DelegatePanel 0 to close the panel; 0.1 s
	/// later play the swish; 0.4 s later clear the task; 1 s later prompt for a new task, unlock
	/// and raise onDelegateTaskEnd.
	/// </summary>
	private IEnumerator HandleFeedbackDismissed_CR()
	{
		yield return new WaitForEndOfFrame();

		_delegationComplete.buttonLeave.interactable = false;
		_animator.SetInteger("DelegatePanel", 0);
		_content.buttonLeave.interactable = false;

		yield return new WaitForSeconds(0.1f);
		Game.instance.PlaySwish(0.5f);

		yield return new WaitForSeconds(0.4f);
		Game.instance.session.SetCurrentTask(null);

		yield return new WaitForSeconds(1f);

		if(onPromptNewTask != null)
		{
			onPromptNewTask();
		}

		_content.buttonLeave.interactable = true;
		_delegationComplete.buttonLeave.interactable = true;

		if(onDelegateTaskEnd != null)
		{
			onDelegateTaskEnd();
		}
	}

	// Super secret stuff
	private void HandleSecret1Click()
	{
		if(_department != DepartmentType.Airport)
		{
			return;
		}

		_secrets[0] = true;
	}

	private void HandleSecret2Click()
	{
		if(_department != DepartmentType.Airport)
		{
			return;
		}

		// Pressing 2 before 1 does nothing.
		if(_secrets[0])
		{
			_secrets[1] = true;
		}
	}

	private void HandleSecret3Click()
	{
		if(_department != DepartmentType.Airport)
		{
			return;
		}

		// Needs 1 and 2 first; the !_secrets[2] check makes the message and tone play only once
		// until the flags are reset.
		if(_secrets[0] && _secrets[1] && !_secrets[2])
		{
			_secrets[2] = true;

			_content.greetings.text = "Super secret airplane now boarding...";
			_animator.SetTrigger("SpeechChange");
			Game.instance.PlaySFX("fasten_seatbelt_tone01");
		}
	}
}
