/*
 * Plays the overlay animations that move task papers between locations, and shows a saving
 * indicator. Awake creates two paper controls once. TaskTransition animates one paper from one
 * location to another, and TaskSwap animates two papers trading places. Both hand off to a timed
 * coroutine. isSwapping is the shared lock: each entry point refuses to start while it is set, and
 * the coroutine clears it at the end before raising onSwapComplete. The per-call milestone and
 * completion actions are held in fields so the coroutine can invoke them at fixed points in its
 * timeline.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Filament;
using Utils;

public class OverlayView : BaseView {

    // Public
    public bool isSwapping { get; private set; }
    /// <summary>
    /// Raised after every transition or swap finishes, when isSwapping is already false. Unlike the
    /// per-call actions, it stays assigned across calls.
    /// </summary>
    public Action onSwapComplete;

    // Serialized
    [SerializeField] private PaperSwapControl     _paperSwapPrefab;
    [SerializeField] private Animator             _savingIndicator;

    // Privated
    private PaperSwapControl        _swap1;
    private PaperSwapControl        _swap2;
    /// <summary>
    /// Per-call completion action. It runs after the paper reaches its target, but before the
    /// papers are hidden and the lock is cleared.
    /// </summary>
    private Action                  _onComplete;
    /// <summary>
    /// Per-call milestone action. It runs 0.1 s into the animation, before any paper changes type.
    /// </summary>
    private Action                  _onSwap;
    
    private void Awake () {
        // Both papers are instantiated once from the same prefab, and the name suffix tells them
        // apart in the hierarchy. They start hidden until a transition needs them.
        _swap1 = Util.Mount( _paperSwapPrefab, transform );
        _swap1.name += "1";
        _swap2 = Util.Mount( _paperSwapPrefab, transform );
        _swap2.name += "2";

        _savingIndicator.gameObject.SetActive(false);
        _swap1.gameObject.SetActive(false);
        _swap2.gameObject.SetActive(false);

        isSwapping = false;
    }

    public void TaskTransition (string taskId, TaskLocation fromLocation, TaskLocation toLocation, Action onMilestone = null, Action onComplete = null) {
        if (isSwapping) {
            Debug.LogError( "Already swapping tasks!" );
            return;
        }

        // The overlay must be active, because Unity cannot start a coroutine on an inactive
        // object.
        gameObject.SetActive( true );

        isSwapping = true;
        _onSwap = onMilestone;
        _onComplete = onComplete;

        // Task 1
        BaseTaskContent task1 = ContentManager.instance.GetTask(taskId);
        _swap1.gameObject.SetActive(true);
        _swap1.SetContent( task1 );
        _swap1.Init( fromLocation );

        // A single-paper transition uses only the first paper, so the second is kept hidden.
        _swap2.gameObject.SetActive(false);

        StartCoroutine( Transition_CR (fromLocation, toLocation) );
    }

    /// <summary>
    /// Timeline of 1.45 s in total: milestone at 0.1 s, optional type change, move at 0.5 s,
    /// completion action at 1.35 s, then cleanup and onSwapComplete at 1.45 s.
    /// </summary>
    private IEnumerator Transition_CR (TaskLocation fromLocation, TaskLocation toLocation) {
        yield return new WaitForSeconds(0.1f);

        if (_onSwap != null) {
            _onSwap();
        }

        // Only change type if we are not going between focus and barred
        if (!(fromLocation > TaskLocation.Hand && toLocation > TaskLocation.Hand)) {
            _swap1.ChangeType();
        }

        yield return new WaitForSeconds(0.4f);

        
        _swap1.GotoLocation(toLocation);
        Game.instance.PlaySwish(1.0f);

        yield return new WaitForSeconds(0.85f);

        if (_onComplete != null) {
            _onComplete();
        }

        yield return new WaitForSeconds(0.1f);

        _swap1.gameObject.SetActive(false);
        _swap2.gameObject.SetActive(false);
        isSwapping = false;

        if (onSwapComplete != null) {
            onSwapComplete();
        }
    }

    public void TaskSwap (string taskId1, TaskLocation location1, string taskId2, TaskLocation location2, Action onMilestone = null, Action onComplete = null) {
        if (isSwapping) {
            Debug.LogError( "Already swapping tasks!" );
            return;
        }

        gameObject.SetActive( true );

        isSwapping = true;
        _onSwap = onMilestone;
        _onComplete = onComplete;

        // Task 1
        BaseTaskContent task1 = ContentManager.instance.GetTask(taskId1);
        _swap1.gameObject.SetActive(true);
        _swap1.SetContent( task1 );
        _swap1.Init( location1 );

        // Task 2
        BaseTaskContent task2 = ContentManager.instance.GetTask(taskId2);
        _swap2.gameObject.SetActive(true);
        _swap2.SetContent( task2 );
        _swap2.Init( location2 );

        StartCoroutine( Swap_CR (location1, location2) );
    }

    /// <summary>
    /// Follows the same timeline as Transition_CR, with two differences. Both papers change type
    /// unconditionally, and each moves to the other's starting location. The second paper is hidden
    /// right after the completion action, 0.1 s before the first.
    /// </summary>
    private IEnumerator Swap_CR (TaskLocation location1, TaskLocation location2) {
        yield return new WaitForSeconds(0.1f);

        if (_onSwap != null) {
            _onSwap();
        }

        _swap1.ChangeType();
        _swap2.ChangeType();

        yield return new WaitForSeconds(0.4f);

        _swap1.GotoLocation(location2);
        _swap2.GotoLocation(location1);
        Game.instance.PlaySwish(1.0f);

        yield return new WaitForSeconds(0.85f);

        if (_onComplete != null) {
            _onComplete();
        }

        _swap2.gameObject.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        _swap1.gameObject.SetActive(false);
        isSwapping = false;

        if (onSwapComplete != null) {
            onSwapComplete();
        }
    }

    public void ShowSavingIndicator () {
        // activeInHierarchy is also false whenever this overlay is inactive. So after the overlay
        // was turned off, showing restarts the indicator even if its own object was left on.
        if (_savingIndicator.gameObject.activeInHierarchy) {
            return;
        }

        gameObject.SetActive(true);

        _savingIndicator.gameObject.SetActive(true);
        _savingIndicator.SetBool("On", true);
    }

    public void HideSavingIndicator () {
        if (!_savingIndicator.gameObject.activeInHierarchy) {
            return;
        }

        gameObject.SetActive(true);

        // The indicator object stays active for 1 s after the On flag is cleared, so the animator
        // can play its hide state before the object is turned off.
        StartCoroutine( HideSavingIndicator_CR() );
    }

    private IEnumerator HideSavingIndicator_CR () {
        _savingIndicator.SetBool("On", false);
        yield return new WaitForSeconds(1.0f);
        _savingIndicator.gameObject.SetActive(false);
    }
}
