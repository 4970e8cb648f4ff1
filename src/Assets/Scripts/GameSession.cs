/*
 * Holds the whole state of one playthrough in a SimpleJSON object. Scalar values live under
 * "general" and "stats" and are read and written through properties. Task, speech, tutorial and
 * event states are kept twice: as typed lists and as JSON arrays holding their nodes. Before use,
 * a new instance needs Reset, which builds fresh states from ContentManager content, or Load,
 * which parses saved text and wraps its array nodes again. Save copies the four plain string lists
 * into the tree and serializes it. Several setters and the queue methods raise Action callbacks so
 * listeners can follow changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

public class GameSession
{
  /// <summary>
  /// Receives a read-only view of the mailbox queue. AddNewMailboxTasks, ClearMailbox and
  /// DequeueMailboxTask raise it; AddMailboxTask and ReplaceWartimeDiplomacy do not.
  /// </summary>
  public Action<ReadOnlyCollection<string>> onMailboxQueueChanged;
  /// <summary>
  /// Arguments are the task id, the index it was inserted at (never -1, because AddPlayerTask
  /// resolves it first) and the optional source location.
  /// </summary>
  public Action<string, int, TaskLocation?> onPlayerAddedTask;
  /// <summary>
  /// The index is the task's position before removal. RemovePlayerTask passes -1 when the id was
  /// not in the queue.
  /// </summary>
  public Action<string, int, TaskLocation?> onPlayerRemovedTask;
  public Action<WarState> onWartimeStatusChanged;
  /// <summary>
  /// Arguments are the previous value, the new value after clamping, and whether to show an effect.
  /// </summary>
  public Action<float, float, bool> onApprovalRatingChanged;
  public Action<float, float, bool> onAgendaSupportChanged;
  public Action<int> onCurrentTurnChanged;
  /// <summary>
  /// Gets the taskId as passed to SetCurrentTask, so it is null when the current task is cleared.
  /// </summary>
  public Action<string, TaskLocation?> onCurrentTaskChanged;
  public Action<string> onCurrentTaskCompleted;
  public Action<IssueType> onIssueChanged;
  public Action<AvatarType> onAvatarChanged;
  public Action<bool> onMute;
  public Action<AvatarType> onHouseSpeakerAvatarChanged;
  public Action<AvatarType> onVpAvatarChanged;

  /// <summary>
  /// Staging list for mailbox task ids that are not yet visible. AddNewMailboxTasks moves them into
  /// _mailboxQueue.
  /// </summary>
  private readonly List<string> _mailboxToAdd;
  private readonly List<string> _mailboxQueue;
  /// <summary>
  /// Batch of bill ids that GetNextBill draws from at random and refills when it is empty.
  /// </summary>
  private readonly List<string> _nextBills;
  /// <summary>
  /// The player's ordered task queue. Index 0 is the entry DequeuePlayerTask takes.
  /// </summary>
  private readonly List<string> _playerTasks;
  private readonly List<SpeechState> _speeches;
  private readonly List<EventState> _events;
  private readonly List<TutorialState> _tutorials;
  /// <summary>
  /// Backing store for everything that is saved. The four string lists are copied into it only by
  /// Save. The state lists hold objects whose json nodes sit in its arrays.
  /// </summary>
  private SimpleJSON.JSONClass _json;
  private List<BaseTaskState> _militaryTasks;
  private List<BillTaskState> _billTasks;
  private List<DiplomacyTaskState> _diplomacyTasks;

  public ReadOnlyCollection<string> mailboxQueue
  {
    // The wrapper is read-only for callers but tracks the live list, so later queue changes show
    // through it.
    get { return _mailboxQueue.AsReadOnly(); }
  }

  public ReadOnlyCollection<string> nextBills
  {
    get { return _nextBills.AsReadOnly(); }
  }

  public ReadOnlyCollection<string> playerTasks
  {
    get { return _playerTasks.AsReadOnly(); }
  }

  public ReadOnlyCollection<SpeechState> speeches
  {
    get { return _speeches.AsReadOnly(); }
  }

  public ReadOnlyCollection<EventState> gameEvents
  {
    get { return _events.AsReadOnly(); }
  }

  public ReadOnlyCollection<TutorialState> tutorials
  {
    get { return _tutorials.AsReadOnly(); }
  }

  public int currentCongressInviteId
  {
    // Each of these properties reads or writes one key of the "general" object in _json, so the
    // value is saved with no extra work.
    get { return _json["general"]["currentCongressInviteId"].AsInt; }
    set { _json["general"]["currentCongressInviteId"].AsInt = value; }
  }

  public int uid
  {
    get { return _json["general"]["uid"].AsInt; }
    set { _json["general"]["uid"].AsInt = value; }
  }

  public string timeStamp
  {
    get { return _json["general"]["timeStamp"].Value; }
    set { _json["general"]["timeStamp"] = value; }
  }

  public string playtime
  {
    get { return _json["general"]["playtime"].Value; }
    set { _json["general"]["playtime"] = value; }
  }

  public int warEndTurn
  {
    get { return _json["general"]["warEndTurn"].AsInt; }
    set { _json["general"]["warEndTurn"].AsInt = value; }
  }

  public string currentTaskId
  {
    // An empty string stored here means no current task, and the getter turns it into null.
    // Callers test against null, as GetAvailableSlots and CompleteCurrentTask do.
    get { return _json["general"]["currentTaskId"] == string.Empty ? null : _json["general"]["currentTaskId"]; }
    // Private: code outside this class changes it through SetCurrentTask, which also raises
    // onCurrentTaskChanged.
    private set { _json["general"]["currentTaskId"] = value; }
  }

  public GameSession()
  {
    _json = new SimpleJSON.JSONClass();
    _playerTasks = new List<string>();
    _mailboxQueue = new List<string>();
    _mailboxToAdd = new List<string>();
    _nextBills = new List<string>();
    _militaryTasks = new List<BaseTaskState>();
    _billTasks = new List<BillTaskState>();
    _diplomacyTasks = new List<DiplomacyTaskState>();
    _events = new List<EventState>();
    _speeches = new List<SpeechState>();
    _tutorials = new List<TutorialState>();
  }

  public GameDifficultyType difficulty
  {
    get { return (GameDifficultyType)_json["general"]["difficulty"].AsInt; }
    set { _json["general"]["difficulty"].AsInt = (int)value; }
  }

  public WarState warState
  {
    get { return (WarState)_json["general"]["warState"].AsInt; }
    // The event fires on every assignment, even when the value does not change, including the one
    // made during Reset.
    set
    {
      _json["general"]["warState"].AsInt = (int)value;
      if (onWartimeStatusChanged != null)
        onWartimeStatusChanged(value);
    }
  }

  public float agendaSupport
  {
    get { return _json["general"]["agendaSupport"].AsFloat; }
    // Clamped to [0, maxAgendaSupport]. For example, with a maximum of 100, setting 120 stores
    // 100. Use SetAgenda from outside so that listeners are notified.
    private set { _json["general"]["agendaSupport"].AsFloat = Mathf.Clamp(value, 0, SettingsManager.instance.settings.generalSettings.maxAgendaSupport); }
  }

  public float approvalRating
  {
    get { return _json["general"]["approvalRating"].AsFloat; }
    // Clamped to [0, maxApprovalRating]. For example, with a maximum of 100, setting -5 stores 0.
    // SetApproval is the public path.
    private set { _json["general"]["approvalRating"].AsFloat = Mathf.Clamp(value, 0, SettingsManager.instance.settings.generalSettings.maxApprovalRating); }
  }

  public int currentTurn
  {
    get { return _json["general"]["currentTurn"].AsInt; }
    set
    {
      _json["general"]["currentTurn"].AsInt = value;
      if (onCurrentTurnChanged != null)
        onCurrentTurnChanged(value);
    }
  }

  public bool hasSeenBillTutorial
  {
    get { return _json["general"]["hasSeenBillTutorial"].AsBool; }
    set { _json["general"]["hasSeenBillTutorial"].AsBool = value; }
  }

  public bool hasSeenQueueTutorial
  {
    get { return _json["general"]["hasSeenQueueTutorial"].AsBool; }
    set { _json["general"]["hasSeenQueueTutorial"].AsBool = value; }
  }

  public bool muted
  {
    get { return _json["general"]["muted"].AsBool; }
    set
    {
      _json["general"]["muted"].AsBool = value;
      if (onMute != null)
        onMute(value);
    }
  }

  public int endWarProgress
  {
    get { return _json["general"]["endWarProgress"].AsInt; }
    // Clamped to [0, endWarThreshold]. With a threshold of 3, adding to progress that is already 3
    // leaves it at 3.
    set { _json["general"]["endWarProgress"].AsInt = Mathf.Clamp(value, 0, SettingsManager.instance.settings.warSettings.endWarThreshold); }
  }

  public int warTurn
  {
    get { return _json["general"]["warTurn"].AsInt; }
    set { _json["general"]["warTurn"].AsInt = value; }
  }

  public float turnTime
  {
    get { return _json["general"]["turnTime"].AsFloat; }
    set { _json["general"]["turnTime"].AsFloat = value; }
  }

  public int waypointID
  {
    get { return _json["general"]["waypointID"].AsInt; }
    set { _json["general"]["waypointID"].AsInt = value; }
  }

  public int impactPoints
  {
    get { return _json["general"]["impactPoints"].AsInt; }
    set { _json["general"]["impactPoints"].AsInt = value; }
  }

  public IssueType issue
  {
    get { return (IssueType)_json["general"]["issue"].AsInt; }
    set
    {
      _json["general"]["issue"].AsInt = (int)value;
      if (onIssueChanged != null)
        onIssueChanged(value);
    }
  }

  public string warNationId
  {
    get { return _json["general"]["warNationId"]; }
    set { _json["general"]["warNationId"] = value; }
  }

  public GenderType gender
  {
    get { return (GenderType)_json["general"]["gender"].AsInt; }
    set { _json["general"]["gender"].AsInt = (int)value; }
  }

  public AvatarType avatar
  {
    get { return (AvatarType)_json["general"]["avatar"].AsInt; }
    set
    {
      _json["general"]["avatar"].AsInt = (int)value;
      if (onAvatarChanged != null)
        onAvatarChanged(value);
    }
  }

  public AvatarType houseSpeakerAvatar
  {
    get { return (AvatarType)_json["general"]["houseSpeakerAvatar"].AsInt; }
    set
    {
      _json["general"]["houseSpeakerAvatar"].AsInt = (int)value;
      if (onHouseSpeakerAvatarChanged != null)
        onHouseSpeakerAvatarChanged(value);
    }
  }

  public AvatarType vpAvatar
  {
    get { return (AvatarType)_json["general"]["vpAvatar"].AsInt; }
    set
    {
      _json["general"]["vpAvatar"].AsInt = (int)value;
      if (onVpAvatarChanged != null)
        onVpAvatarChanged(value);
    }
  }

  public int correctDiplomacies
  {
    // Counters in a separate "stats" object. Reset zeroes all ten of them.
    get { return _json["stats"]["correctDiplomacies"].AsInt; }
    set { _json["stats"]["correctDiplomacies"].AsInt = value; }
  }

  public int incorrectDiplomacies
  {
    get { return _json["stats"]["incorrectDiplomacies"].AsInt; }
    set { _json["stats"]["incorrectDiplomacies"].AsInt = value; }
  }

  public int billsSignedCorrectly
  {
    get { return _json["stats"]["billsSignedCorrectly"].AsInt; }
    set { _json["stats"]["billsSignedCorrectly"].AsInt = value; }
  }

  public int billsSignedIncorrectly
  {
    get { return _json["stats"]["billsSignedIncorrectly"].AsInt; }
    set { _json["stats"]["billsSignedIncorrectly"].AsInt = value; }
  }

  public int badPoliciesVetoed
  {
    get { return _json["stats"]["badPoliciesVetoed"].AsInt; }
    set { _json["stats"]["badPoliciesVetoed"].AsInt = value; }
  }

  public int lawsDelegatedCorrectly
  {
    get { return _json["stats"]["lawsDelegatedCorrectly"].AsInt; }
    set { _json["stats"]["lawsDelegatedCorrectly"].AsInt = value; }
  }

  public int lawsDelegatedIncorrectly
  {
    get { return _json["stats"]["lawsDelegatedIncorrectly"].AsInt; }
    set { _json["stats"]["lawsDelegatedIncorrectly"].AsInt = value; }
  }

  public int diplomaciesAsPresident
  {
    get { return _json["stats"]["diplomaciesAsPresident"].AsInt; }
    set { _json["stats"]["diplomaciesAsPresident"].AsInt = value; }
  }

  public int correctMilitaryActions
  {
    get { return _json["stats"]["correctMilitaryActions"].AsInt; }
    set { _json["stats"]["correctMilitaryActions"].AsInt = value; }
  }

  public int incorrectMilitaryActions
  {
    get { return _json["stats"]["incorrectMilitaryActions"].AsInt; }
    set { _json["stats"]["incorrectMilitaryActions"].AsInt = value; }
  }

  /// <summary>
  /// Rebuilds general values, stats, queues and every content-derived state. It reads
  /// SettingsManager and ContentManager, so both must be ready. The setters that raise events
  /// (warState, muted, currentTurn, issue, avatar) notify listeners during the reset.
  /// </summary>
  public void Reset()
  {
    // clear general data
    uid = -1;
    // Stored as the TimeSpan's string form, "00:00:00".
    playtime = TimeSpan.Zero.ToString();
    // Local time in the current culture's default string format.
    timeStamp = DateTime.Now.ToString();
    warState = WarState.Peace;
    difficulty = GameDifficultyType.Normal;
    approvalRating = SettingsManager.instance.settings.generalSettings.startApprovalRating;
    hasSeenBillTutorial = false;
    hasSeenQueueTutorial = false;
    impactPoints = 0;
    agendaSupport = 0;
    endWarProgress = 0;
    currentCongressInviteId = -1;
    muted = false;
    warTurn = -1;
    currentTurn = -1;
    warEndTurn = -1;
    turnTime = 0;
    waypointID = -1;
    issue = IssueType.Deficit;
    warNationId = string.Empty;
    gender = GenderType.Female;
    avatar = AvatarType.Avatar0;

    // clear stats
    billsSignedCorrectly = 0;
    billsSignedIncorrectly = 0;
    badPoliciesVetoed = 0;
    lawsDelegatedCorrectly = 0;
    lawsDelegatedIncorrectly = 0;
    diplomaciesAsPresident = 0;
    correctMilitaryActions = 0;
    incorrectMilitaryActions = 0;
    correctDiplomacies = 0;
    incorrectDiplomacies = 0;

    // clear current task
    currentTaskId = string.Empty;

    // clear queues
    ClearQueue();
    // ClearQueue runs first so each removal event still finds its entry. SetCurrentTask then
    // raises onCurrentTaskChanged with null.
    SetCurrentTask(null, null);
    _nextBills.Clear();
    _playerTasks.Clear();
    _mailboxQueue.Clear();
    _mailboxToAdd.Clear();

    // reset tasks
    _militaryTasks.Clear();
    _billTasks.Clear();
    _diplomacyTasks.Clear();
    _events.Clear();
    _speeches.Clear();
    _tutorials.Clear();
    // Assigning new arrays replaces the old ones, so states from a previous session are no longer
    // in the tree.
    _json["billsTasks"] = new SimpleJSON.JSONArray();
    _json["diplomacyTasks"] = new SimpleJSON.JSONArray();
    _json["militaryTasks"] = new SimpleJSON.JSONArray();
    // Bill, diplomacy and military tasks each get one state with the content's id and type.
    // Content of any other type gets no state, so GetTask returns null for it.
    foreach (var task in ContentManager.instance.GetTasks())
    {
      if (task.type == TaskType.Bill)
      {
        var billContent = task as BillTaskContent;
        var policyStates = new List<BillTaskState.PolicyState>();
        var billState = new BillTaskState(policyStates);
        // One PolicyState per policy, in content order. Each is added both to the bill's
        // "policies" array and to the list the bill state was built with, so the two stay in step.
        for (int p = 0; p < billContent.policies.Count; ++p)
        {
          var policyState = new BillTaskState.PolicyState();
          policyState.id = billContent.policies[p].id;
          billState.json["policies"].AsArray.Add(null, policyState.json);
          policyStates.Add(policyState);
        }
        billState.id = task.id;
        billState.type = task.type;
        // Save writes no task states back, so changes to a state reach the saved text only through
        // the nodes held in these arrays.
        _json["billsTasks"].AsArray.Add(null, billState.json);
        _billTasks.Add(billState);
      }
      else if (task.type == TaskType.Diplomacy)
      {
        var diplomacyState = new DiplomacyTaskState();
        diplomacyState.id = task.id;
        diplomacyState.type = task.type;
        _json["diplomacyTasks"].AsArray.Add(null, diplomacyState.json);
        _diplomacyTasks.Add(diplomacyState);
      }
      else if (task.type == TaskType.Military)
      {
        var militaryState = new BaseTaskState();
        militaryState.id = task.id;
        militaryState.type = task.type;
        _json["militaryTasks"].AsArray.Add(null, militaryState.json);
        _militaryTasks.Add(militaryState);
      }
    }

    // reset speeches
    _json["speeches"] = new SimpleJSON.JSONArray();
    foreach (var speech in ContentManager.instance.GetSpeeches())
    {
      var speechState = new SpeechState();
      speechState.id = speech.id;
      speechState.issue = speech.issue;
      // Speech states keep the content's issue next to the id, so code can filter by issue without
      // the content.
      _json["speeches"].AsArray.Add(null, speechState.json);
      _speeches.Add(speechState);
    }

    // reset tutorials
    _json["tutorials"] = new SimpleJSON.JSONArray();
    // One state per name of MessageManager.Tutorial, in declaration order. GetTutorial indexes
    // this list by the enum's integer value, which relies on that order.
    var tutorialTypes = Enum.GetNames(typeof(MessageManager.Tutorial));
    foreach (var tutorialType in tutorialTypes)
    {
      var tutorialState = new TutorialState(tutorialType);
      _json["tutorials"].AsArray.Add(null, tutorialState.json);
      _tutorials.Add(tutorialState);
    }

    // clear events
    _json["events"] = new SimpleJSON.JSONArray();
  }

  public void Load(string data)
  {
    // Replaces the whole tree with the parsed text. The cast fails if the root is not a JSON
    // object. Load raises no events, so listeners keep showing their old values until something
    // else notifies them.
    _json = (SimpleJSON.JSONClass)SimpleJSON.JSONNode.Parse(data);

    _billTasks.Clear();
    foreach (SimpleJSON.JSONNode jsonNode in _json["billsTasks"].AsArray)
    {
      var policyStates = new List<BillTaskState.PolicyState>();
      // The policies are wrapped first because BillTaskState takes its policy list in the
      // constructor.
      foreach (SimpleJSON.JSONNode policyNode in jsonNode["policies"].AsArray)
      {
        var policyState = new BillTaskState.PolicyState();
        policyState.json = policyNode;
        policyStates.Add(policyState);
      }
      var taskState = new BillTaskState(policyStates);
      // The state wraps the node from the saved tree, so later changes to it are kept by the next
      // Save.
      taskState.json = jsonNode;
      _billTasks.Add(taskState);
    }

    _diplomacyTasks.Clear();
    foreach (SimpleJSON.JSONNode jsonNode in _json["diplomacyTasks"].AsArray)
    {
      var taskState = new DiplomacyTaskState();
      taskState.json = jsonNode;
      _diplomacyTasks.Add(taskState);
    }

    _militaryTasks.Clear();
    foreach (SimpleJSON.JSONNode jsonNode in _json["militaryTasks"].AsArray)
    {
      var taskState = new BaseTaskState();
      taskState.json = jsonNode;
      _militaryTasks.Add(taskState);
    }

    _speeches.Clear();
    foreach (SimpleJSON.JSONNode jsonNode in _json["speeches"].AsArray)
    {
      var speechState = new SpeechState();
      speechState.json = jsonNode;
      _speeches.Add(speechState);
    }

    _tutorials.Clear();
    foreach (SimpleJSON.JSONNode jsonNode in _json["tutorials"].AsArray)
    {
      var tutorialState = new TutorialState();
      tutorialState.json = jsonNode;
      _tutorials.Add(tutorialState);
    }

    _events.Clear();
    foreach (SimpleJSON.JSONNode jsonNode in _json["events"].AsArray)
    {
      var eventState = new EventState();
      eventState.json = jsonNode;
      _events.Add(eventState);
    }

    _mailboxToAdd.Clear();
    // Each list is cleared before loading because LoadStringList only appends.
    LoadStringList(_json["mailboxToAdd"].AsArray, _mailboxToAdd);

    _mailboxQueue.Clear();
    LoadStringList(_json["mailboxQueue"].AsArray, _mailboxQueue);

    _playerTasks.Clear();
    LoadStringList(_json["playerTasks"].AsArray, _playerTasks);

    _nextBills.Clear();
    LoadStringList(_json["nextBills"].AsArray, _nextBills);
  }

  /// <summary>
  /// Appends each element's string Value in array order.
  /// </summary>
  private void LoadStringList(SimpleJSON.JSONArray jsonArray, List<string> list)
  {
    foreach (SimpleJSON.JSONNode jsonNode in jsonArray)
    {
      list.Add(jsonNode.Value);
    }
  }

  /// <summary>
  /// These four lists have no link to the tree, so their arrays are rebuilt from the lists on every
  /// save before the whole tree is serialized.
  /// </summary>
  public string Save()
  {
    _json["mailboxToAdd"] = new SimpleJSON.JSONArray();
    SaveStringList(_mailboxToAdd, _json["mailboxToAdd"].AsArray);

    _json["mailboxQueue"] = new SimpleJSON.JSONArray();
    SaveStringList(_mailboxQueue, _json["mailboxQueue"].AsArray);

    _json["playerTasks"] = new SimpleJSON.JSONArray();
    SaveStringList(_playerTasks, _json["playerTasks"].AsArray);

    _json["nextBills"] = new SimpleJSON.JSONArray();
    SaveStringList(_nextBills, _json["nextBills"].AsArray);

    return _json.ToString();
  }

  private void SaveStringList(List<string> list, SimpleJSON.JSONArray jsonArray)
  {
    foreach (var item in list)
    {
      jsonArray.Add(null, item);
    }
  }

  /// <summary>
  /// Searches bills, then diplomacy, then military tasks, and returns the first id match. An id
  /// shared across types resolves to the bill. Returns null when nothing matches.
  /// </summary>
  public BaseTaskState GetTask(string id)
  {
    var billState = _billTasks.FirstOrDefault(x => x.id == id);
    if (billState != null)
      return billState;
    var diplomacyState = _diplomacyTasks.FirstOrDefault(x => x.id == id);
    if (diplomacyState != null)
      return diplomacyState;
    var militaryState = _militaryTasks.FirstOrDefault(x => x.id == id);
    if (militaryState != null)
      return militaryState;
    return null;
  }

  /// <summary>
  /// Returns a new list of the Available states of that type. Returns null for any other TaskType.
  /// </summary>
  public List<BaseTaskState> GetAvailableTasks(TaskType type)
  {
    if (type == TaskType.Bill)
      return _billTasks.Where(x => x.state == BaseTaskState.State.Available).Cast<BaseTaskState>().ToList();
    if (type == TaskType.Diplomacy)
      return _diplomacyTasks.Where(x => x.state == BaseTaskState.State.Available).Cast<BaseTaskState>().ToList();
    if (type == TaskType.Military)
      return _militaryTasks.Where(x => x.state == BaseTaskState.State.Available).Cast<BaseTaskState>().ToList();
    return null;
  }

  public SpeechState GetSpeech(string id)
  {
    // Find returns null when no speech has the id.
    return _speeches.Find(x => x.id == id);
  }

  public EventState GetEvent(int id)
  {
    // First throws InvalidOperationException when no event has the id.
    return _events.First(x => x.id == id);
  }

  /// <summary>
  /// Adds to the JSON array and the typed list together so that Save and Load see the same events.
  /// </summary>
  public void AddEvent(EventState e)
  {
    _json["events"].AsArray.Add(null, e.json);
    _events.Add(e);
  }

  public void ClearEvents()
  {
    _json["events"] = new SimpleJSON.JSONArray();
    _events.Clear();
  }

  public void SetCurrentTask(string taskId, TaskLocation? fromLocation = null)
  {
    // Null is stored as the empty string that the currentTaskId getter maps back to null.
    if (taskId == null)
    {
      currentTaskId = string.Empty;
    }
    else
    {
      currentTaskId = taskId;
    }
    if (onCurrentTaskChanged != null)
      onCurrentTaskChanged(taskId, fromLocation);
  }

  /// <summary>
  /// The previous value is read before the clamped setter runs, and the event reads the stored
  /// value back. For example, with approval 40 and a maximum of 100, SetApproval(130) stores 100
  /// and raises (40, 100, showEffect).
  /// </summary>
  public void SetApproval(float amount, bool showEffect = true)
  {
    float previousApproval = approvalRating;
    approvalRating = amount;
    if (onApprovalRatingChanged != null)
      onApprovalRatingChanged(previousApproval, approvalRating, showEffect);
  }

  public void SetAgenda(float amount, bool showEffect = true)
  {
    float previousAgendaSupport = agendaSupport;
    agendaSupport = amount;
    if (onAgendaSupportChanged != null)
      onAgendaSupportChanged(previousAgendaSupport, agendaSupport, showEffect);
  }

  public TutorialState GetTutorial(MessageManager.Tutorial tutorial)
  {
    // An index into the order Reset created, or the saved order after Load. It throws if the list
    // is shorter than the enum.
    return _tutorials[(int)tutorial];
  }

  /// <summary>
  /// Military tasks get reservedMilitarySlots. Other tasks share the rest of maxQueuedTasks. Both
  /// the queue and the current task count against the matching pool.
  /// </summary>
  public int GetAvailableSlots(string taskId = null)
  {
    var settings = SettingsManager.instance.settings.tasks;

    var task = ContentManager.instance.GetTask(taskId);
    if (task.type == TaskType.Military)
    {
      int count = 0;
      foreach (var queuedTaskId in _playerTasks)
      {
        if (ContentManager.instance.GetTask(queuedTaskId).type == TaskType.Military)
          count += 1;
      }
      if (currentTaskId != null &&
          ContentManager.instance.GetTask(currentTaskId).type == TaskType.Military)
        count += 1;
      // Example: 1 reserved slot and one military task already queued gives 1 - 1 = 0.
      return settings.reservedMilitarySlots - count;
    }
    else
    {
      int count = 0;
      foreach (var queuedTaskId in _playerTasks)
      {
        if (ContentManager.instance.GetTask(queuedTaskId).type != TaskType.Military)
          count += 1;
      }
      if (currentTaskId != null &&
          ContentManager.instance.GetTask(currentTaskId).type != TaskType.Military)
        count += 1;
      // Example: max 5 and reserved 1, with two non-military tasks queued and a non-military
      // current task, gives 5 - 3 - 1 = 1. The result goes negative if more tasks are held than
      // the pool allows.
      return settings.maxQueuedTasks - count - settings.reservedMilitarySlots;
    }
  }

  public void ClearQueue()
  {
    if (_playerTasks.Count == 0)
      return;
    // Removing from the back keeps the remaining indices valid, and each removal event reports the
    // entry's real position.
    for (int index = _playerTasks.Count - 1; index >= 0; --index)
    {
      RemovePlayerTaskAt(index, null);
    }
  }

  public void AddPlayerTask(string taskId, int index = -1, TaskLocation? fromLocation = null)
  {
    // -1 means append. The event gets the resolved index.
    if (index == -1)
      index = _playerTasks.Count;
    _playerTasks.Insert(index, taskId);
    if (onPlayerAddedTask != null)
      onPlayerAddedTask(taskId, index, fromLocation);
  }

  public void RemovePlayerTaskAt(int index, TaskLocation? fromLocation = null)
  {
    var taskId = _playerTasks[index];
    _playerTasks.RemoveAt(index);
    if (onPlayerRemovedTask != null)
      onPlayerRemovedTask(taskId, index, fromLocation);
  }

  public int RemovePlayerTask(string taskId, TaskLocation? fromLocation = null)
  {
    // The index is taken before removal. If the id is absent, nothing is removed, but the event is
    // still raised with -1 and -1 is returned.
    int index = _playerTasks.IndexOf(taskId);
    _playerTasks.Remove(taskId);
    if (onPlayerRemovedTask != null)
      onPlayerRemovedTask(taskId, index, fromLocation);
    return index;
  }

  public string DequeuePlayerTask(TaskLocation? location = null)
  {
    if (_playerTasks.Count == 0)
      return null;
    // Removal goes through RemovePlayerTask, so listeners get index 0 and the location.
    string taskId = _playerTasks[0];
    RemovePlayerTask(taskId, location);
    return taskId;
  }

  /// <summary>
  /// Marks the current task's state Complete and notifies listeners. It does not clear
  /// currentTaskId; SetCurrentTask does that.
  /// </summary>
  public void CompleteCurrentTask()
  {
    if (currentTaskId == null)
      return;
    var state = GetTask(currentTaskId);
    state.state = BaseTaskState.State.Complete;
    if (onCurrentTaskCompleted != null)
      onCurrentTaskCompleted(currentTaskId);
  }

  public void AddMailboxTask(string taskId, bool immediate = false)
  {
    // Immediate ids become visible in the queue at once, without an event. Others wait in
    // _mailboxToAdd for the next AddNewMailboxTasks.
    if (immediate)
    {
      _mailboxQueue.Add(taskId);
    }
    else
    {
      _mailboxToAdd.Add(taskId);
    }
  }

  public void AddNewMailboxTasks()
  {
    // Staged ids are appended in the order they were added. The event fires only when something
    // moved.
    if (_mailboxToAdd.Count > 0)
    {
      _mailboxQueue.AddRange(_mailboxToAdd);
      _mailboxToAdd.Clear();
      if (onMailboxQueueChanged != null)
        onMailboxQueueChanged(mailboxQueue);
    }
  }

  public void ClearMailbox()
  {
    _mailboxToAdd.Clear();
    _mailboxQueue.Clear();
    if (onMailboxQueueChanged != null)
      onMailboxQueueChanged(mailboxQueue);
  }

  /// <summary>
  /// Swaps each wartime diplomacy in the mailbox for a peacetime diplomacy not yet Complete, chosen
  /// at random. Each replacement is used once. When the pool runs out, the rest are removed.
  /// Example: queue [W1, bill, W2] with pool {P} becomes [P, bill]. No event is raised.
  /// </summary>
  public void ReplaceWartimeDiplomacy()
  {
    var diplomacies = ContentManager.instance.GetTasks(TaskType.Diplomacy)
        .Cast<DiplomacyTaskContent>().Where(x => x.warState == WarState.Peace).ToList();
    // Walks backwards so that RemoveAt does not shift entries that are still to be checked.
    for (int i = diplomacies.Count - 1; i > -1; --i)
    {
      if (GetTask(diplomacies[i].id).state == BaseTaskState.State.Complete)
      {
        diplomacies.RemoveAt(i);
      }
    }

    for (int i = 0; i < _mailboxQueue.Count; ++i)
    {
      var task = ContentManager.instance.GetTask(_mailboxQueue[i]);
      if (task.type == TaskType.Diplomacy)
      {
        var diplomacy = task as DiplomacyTaskContent;
        if (diplomacy.warState == WarState.War)
        {
          // No peacetime diplomacy left to replace it with: the wartime one goes
          if (diplomacies.Count == 0)
          {
            // Decrementing i makes the loop's ++i look at the same index again, which now holds
            // the next entry.
            _mailboxQueue.RemoveAt(i--);
            continue;
          }

          int rand = UnityEngine.Random.Range(0, diplomacies.Count);
          _mailboxQueue[i] = diplomacies[rand].id;
          // Removing the pick keeps one peacetime diplomacy from filling two slots.
          diplomacies.RemoveAt(rand);
        }
      }
    }
  }

  public string DequeueMailboxTask()
  {
    // Throws ArgumentOutOfRangeException when the queue is empty. Callers must check
    // mailboxQueue.Count first.
    string taskId = _mailboxQueue[0];
    _mailboxQueue.RemoveAt(0);
    if (onMailboxQueueChanged != null)
      onMailboxQueueChanged(mailboxQueue);
    return taskId;
  }

  /// <summary>
  /// When the batch is empty, fills it with up to eight Available bills whose issue differs from
  /// the current one. It then returns one of the batch at random and removes it from the batch.
  /// </summary>
  public BillTaskState GetNextBill()
  {
    if (_nextBills.Count == 0)
    {
      var availableBills = ContentManager.instance.GetTasks(TaskType.Bill).Cast<BillTaskContent>().ToList()
          .FindAll(x => x.issue != issue);

      for (int i = availableBills.Count - 1; i > -1; --i)
      {
        var state = GetTask(availableBills[i].id) as BillTaskState;
        if (state.state != BaseTaskState.State.Available)
        {
          availableBills.RemoveAt(i);
        }
      }

      // Six fixed departments plus two random ones. Random.Range with ints excludes the upper
      // bound, so values 0 to 5 are cast.
      var departments = new DepartmentType[] { DepartmentType.Defense, DepartmentType.Education, DepartmentType.Energy, DepartmentType.Health, DepartmentType.Security, DepartmentType.Treasury, (DepartmentType)UnityEngine.Random.Range(0, 6), (DepartmentType)UnityEngine.Random.Range(0, 6) };
      foreach (var department in departments)
      {
        var options = availableBills.FindAll(x => x.department == department);
        if (options.Count == 0)
        {
          Debug.Log("No bills left for department " + department + ", choosing random department!");
          // Falls back to the lowest-numbered department from 0 to 5 that still has a bill, so
          // this path is not actually random.
          for (int d = 0; d < 6; ++d)
          {
            options = availableBills.FindAll(x => (int)x.department == d);
            if (options.Count > 0)
              break;
          }
        }

        if (options.Count == 0)
        {
          Debug.Log("No bills available!");
          // Returns null when the pool is exhausted. Ids already added in this fill stay in
          // _nextBills.
          return null;
        }

        var selectedBill = options[UnityEngine.Random.Range(0, options.Count)];
        _nextBills.Add(selectedBill.id);
        // Removing the pick from the pool keeps one bill out of two slots in the batch.
        availableBills.Remove(selectedBill);
        options.Remove(selectedBill);
      }
    }

    // Each call removes one entry, so the batch is refilled only after all of it has been drawn.
    int index = UnityEngine.Random.Range(0, _nextBills.Count);
    var result = GetTask(_nextBills[index]) as BillTaskState;
    _nextBills.RemoveAt(index);
    return result;
  }
}
