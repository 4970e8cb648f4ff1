/*
 * Animates a task paper between locations and holds one full-size paper per task type plus a
 * queued-task card. SetContent shows only the paper matching the task type and also passes the
 * task to the card. GotoLocation makes one busy-guarded move: it sets animator flags, waits 0.1 s,
 * subscribes to the end of the animator state named after the target and sets Position. The
 * completion callback records the new location and clears the busy flag. Init places the paper
 * directly, without the busy flag or a completion listener.
 */
using Filament.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;

public class PaperSwapControl : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Transform _fullMount;

    [SerializeField]
    private Transform _queueMount;

    [SerializeField]
    private LawContentControl _lawPaperPrefab;

    [SerializeField]
    private DiplomacyContentControl _diplomacyPaperPrefab;

    [SerializeField]
    private MilitaryContentControl _militaryPaperPrefab;

    [SerializeField]
    private QueuedTaskControl _queuedTaskPrefab;

    private LawContentControl _lawPaper;
    private DiplomacyContentControl _diplomacyPaper;
    private MilitaryContentControl _militaryPaper;
    private QueuedTaskControl _queuedTask;

    /// <summary>
    /// True from GotoLocation until the target state ends; moves requested meanwhile are dropped,
    /// not queued.
    /// </summary>
    private bool _isBusy;
    private TaskLocation _toLocation;
    private TaskLocation _currentLocation;

    private void Awake()
    {
        _lawPaper = Util.Mount(_lawPaperPrefab, _fullMount);
        _diplomacyPaper = Util.Mount(_diplomacyPaperPrefab, _fullMount);
        _militaryPaper = Util.Mount(_militaryPaperPrefab, _fullMount);

        _queuedTask = Util.Mount(_queuedTaskPrefab, _queueMount);
        
        _isBusy = false;
    }

    public void SetContent(BaseTaskContent content)
    {
        _lawPaper.gameObject.SetActive(false);
        _diplomacyPaper.gameObject.SetActive(false);
        _militaryPaper.gameObject.SetActive(false);
        
        if (content.type == TaskType.Bill)
        {
            _lawPaper.SetContent(content as BillTaskContent);
            _lawPaper.gameObject.SetActive(true);
        }
        else if (content.type == TaskType.Diplomacy)
        {
            _diplomacyPaper.SetContent(content as DiplomacyTaskContent);
            _diplomacyPaper.gameObject.SetActive(true);
        }
        else if (content.type == TaskType.Military)
        {
            _militaryPaper.SetContent(content as MilitaryTaskContent);
            _militaryPaper.gameObject.SetActive(true);
        }

        _queuedTask.SetType(content);
    }

    public void ChangeType()
    {
        _animator.SetTrigger("Change");
    }

    private void SetType(TaskLocation location)
    {
        // Relies on enum order: locations after Hand get Type 2, Hand and earlier get 1.
        if (location > TaskLocation.Hand)
        {
            _animator.SetInteger("Type", 2);
        }
        else
        {
            _animator.SetInteger("Type", 1);
        }
    }

    public void GotoLocation(TaskLocation toLocation)
    {
        if (_isBusy)
        {
            return;
        }

        _isBusy = true;
        _toLocation = toLocation;

        // Reads the last Position set, so QueueToPreview is false when the paper currently sits
        // after Hand in enum order and true otherwise.
        if (_animator.GetInteger("Position") > (int)TaskLocation.Hand)
        {
            _animator.SetBool("QueueToPreview", false);
        }
        else
        {
            _animator.SetBool("QueueToPreview", true);
        }

        // Change fires for moves into PaperPreview, PaperDelegate or PaperFull unless the paper is
        // currently at PaperAnnouncement.
        if (_currentLocation != TaskLocation.PaperAnnouncement)
        {
            if (toLocation == TaskLocation.PaperPreview || toLocation == TaskLocation.PaperDelegate || toLocation == TaskLocation.PaperFull)
            {
                _animator.SetTrigger("Change");
            }
        }

        StartCoroutine(GotoLocation_Delay());
    }

    private IEnumerator GotoLocation_Delay()
    {
        yield return new WaitForSeconds(0.1f);

        // The state name is _toLocation.ToString(), so each target location needs an animator
        // state with exactly that name for the move to complete.
        StateListener.Find(_animator, _toLocation.ToString()).onStateEnd += GotoLocation_Complete;
        _animator.SetInteger("Position", (int)_toLocation);
        SetType(_toLocation);        
    }

    private void GotoLocation_Complete(StateListener listener)
    {
        listener.onStateEnd -= GotoLocation_Complete;
        _currentLocation = _toLocation;
        _isBusy = false;
    }

    public void Init(TaskLocation location)
    {
        _currentLocation = location;
        _animator.SetInteger("Position", (int)location);
        StartCoroutine(Init_Delay(location));
    }

    private IEnumerator Init_Delay(TaskLocation location)
    {
        yield return new WaitForSeconds(0.1f);
        SetType(location);
    }
}
