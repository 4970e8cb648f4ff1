/*
 * Runs a sign-or-veto prompt through an Animator. The first click on either button, guarded by
 * _hasClicked until the next enable, hides the buttons. It then sets the SignVeto state if it is
 * still Off, fires the "Action" trigger and chains the later steps off StateListener exit
 * callbacks for named animator states. Signing adds an approval stamp step before onSignComplete,
 * while veto raises onVetoComplete when its Veto state exits. Click events fire at once,
 * completion events only after the animations end, and sound effects play after fixed delays.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Filament.Util;

public class SignatureControl : MonoBehaviour 
{
	// ******************************
	// Nested Types
	// ******************************
	public enum State
    {
        /// <summary>
        /// Each value is cast to int for the "SignVeto" animator parameter, so the order of the
        /// values matters.
        /// </summary>
        Off = 0,
        Sign,
        Veto
    }

	// ******************************
	// Inspector Fields
	// ******************************
	[SerializeField] private Animator _animator = null;
	[SerializeField] private Button _buttonSign = null;
	[SerializeField] private Button _buttonVeto = null;

	// ******************************
	// Events
	// ******************************
	public Action onSignClick;
	public Action onSignComplete;
	public Action onVetoClick;
	public Action onVetoComplete;

	// ******************************
	// Members
	// ******************************
	private bool _hasClicked = false;
	/// <summary>
	/// Lets the sequences set Sign or Veto only when nothing has already chosen a state.
	/// </summary>
	private State _state = State.Off;
	/// <summary>
	/// Holds the callback of the latest HideButtons call; a new call replaces it.
	/// </summary>
	private Action _onHideButtonsComplete = null;

	// ******************************
	// Properties
	// ******************************
	public bool vetoButtonEnabled { get { return _buttonVeto.interactable; } set { _buttonVeto.interactable = value; } }
	public bool signButtonEnabled { get { return _buttonSign.interactable; } set { _buttonSign.interactable = value; } }

	// ******************************
	// MonoBehaviour Methods
	// ******************************
	private void Awake()
	{
		_buttonSign.onClick.AddListener(HandleOnSignClick);
		_buttonVeto.onClick.AddListener(HandleOnVetoClick);
	}

	private void OnEnable()
	{
		_hasClicked = false;
	}

	private void OnDisable()
	{
		SetState(State.Off);
	}

	// ******************************
	// Public Methods
	// ******************************
	public void SetState(State state)
	{
		_state = state;

		// When the animator is not initialized, as can happen in OnDisable, only _state is
		// updated.
		if( _animator.isInitialized )
		{
			_animator.SetInteger ("SignVeto", (int)state);
		}
	}
	
	private void HideButtons( Action onComplete = null )
	{
        _onHideButtonsComplete = onComplete;
		// Subscribes before changing the bool so that the exit of ButtonsOff is not missed.
		StateListener.Find (_animator, "ButtonsOff").onStateExit += Hide_Complete;

		_animator.SetBool ("ButtonsOn", false);
	}

    private void Hide_Complete( StateListener listener )
	{
		// Unsubscribes so that each hide runs its callback only once.
		listener.onStateExit -= Hide_Complete;

        if( _onHideButtonsComplete != null )
        {
            _onHideButtonsComplete();
        }
	}

	// ******************************
	// Events
	// ******************************
	private void HandleOnVetoClick()
	{
        // Only the first click on either button gets through until OnEnable resets the flag.
        if (_hasClicked)
        {
            return;
        }

		_hasClicked = true;
		// The veto animation starts only after the buttons have finished hiding.
		HideButtons(Veto_HideButtonsComplete);

		if( this.onVetoClick != null )
		{
			this.onVetoClick();
		}
	}

	private void Veto_HideButtonsComplete()
    {
        StartCoroutine(Veto_HideButtonsComplete_Delay());
    }

    private IEnumerator Veto_HideButtonsComplete_Delay()
    {
        // If a state was already set from outside, the 0.2 second settle wait is skipped.
        if (_state == State.Off)
        {
            SetState(State.Veto);
            yield return new WaitForSeconds(0.2f);
        }
        
        StateListener.Find(_animator, "Veto").onStateExit += Veto_Complete;
        _animator.SetTrigger("Action");

        yield return new WaitForSeconds(0.3f);
        Game.instance.PlaySFX("firework4");
    }

    private void Veto_Complete(StateListener listener)
	{
		listener.onStateExit -= Veto_Complete;

		if( this.onVetoComplete != null )
		{
			this.onVetoComplete();
		}
	}

	private void HandleOnSignClick()
    {
        if (_hasClicked)
        {
            return;
        }

        if (this.onSignClick != null)
        {
            this.onSignClick();
        }

        _hasClicked = true;
		// Signing does not wait for the buttons to hide; its sequence starts at once.
		HideButtons(null);

        StartCoroutine(HandleOnSignClick_CR());
    }

    private IEnumerator HandleOnSignClick_CR()
    {
        if (_state == State.Off)
        {
            SetState(State.Sign);
            yield return new WaitForSeconds(0.2f);
        }

        StateListener.Find(_animator, "Sign").onStateExit += Sign_Complete;
        _animator.SetTrigger("Action");

        yield return new WaitForSeconds(0.2f);
        Game.instance.PlaySFX("writing_fast");
    }

    private void Sign_Complete( StateListener listener )
    {
		listener.onStateExit -= Sign_Complete;
        // The sign sequence goes Sign, then ApproveStamp, then onSignComplete.
        StartCoroutine(Sign_Complete_Delay());
	}

    private IEnumerator Sign_Complete_Delay()
    {
        StateListener.Find(_animator, "ApproveStamp").onStateExit += Sign_StampComplete;
        _animator.SetTrigger("ApprovalStamp");

        yield return new WaitForSeconds(0.3f);
        Game.instance.PlaySFX("firework4");
    }

    private void Sign_StampComplete( StateListener listener )
    {
        listener.onStateExit -= Sign_StampComplete;

        if( this.onSignComplete != null )
        {
            this.onSignComplete();
        }
    }
}
