/*
 * Shows an array of messages one page at a time in a speech bubble. ShowText runs each entry
 * through ParseString, while ShowKeys looks each entry up with GetString. Each dismiss click
 * raises onMessageDismiss and moves to the next page. After the last page the bubble hides and the
 * stored onComplete runs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SpeechBubbleControl : MonoBehaviour
{
	// ******************************
	// Inspector Fields
	// ******************************
	[SerializeField] private Animator _animator = null;
	[SerializeField] private Text _content = null;
	[SerializeField] private Button _dismissButton = null;
	[SerializeField] private Transform _speechBubble = null;

	// ******************************
	// Events
	// ******************************
	public Action onMessageDismiss;

	// ******************************
	// Members
	// ******************************
	private string[] _keys = null;
	private int _messageIndex = 0;
	private Action _onComplete = null;
	/// <summary>
	/// Chooses which lookup the dismiss handler uses for the later pages.
	/// </summary>
	private bool _isKeys = false;

	// ******************************
	// MonoBehaviour Methods
	// ******************************
	private void Awake()
	{
		_dismissButton.onClick.AddListener (HandleDismissClick);
		_speechBubble.gameObject.SetActive (false);
	}

	private void OnDisable()
	{
		_speechBubble.localScale = Vector3.one;
	}

	// ******************************
	// Public Methods
	// ******************************
	public void ShowText(string[] messages, Action onComplete = null)
	{
		_onComplete = onComplete;
		_isKeys = false;

		_keys = messages;
		_messageIndex = 0;
		// The array must not be empty; index 0 is read here without a check.
		_content.text = Game.instance.ParseString(_keys[_messageIndex]);
		_animator.SetBool("MoreText", _keys.Length > 1);

		_speechBubble.gameObject.SetActive (true);
	}

	public void ShowKeys(string[] keys, Action onComplete = null)
	{
		_onComplete = onComplete;
		_isKeys = true;

		_keys = keys;
		_messageIndex = 0;
		_content.text = Game.instance.GetString(_keys[_messageIndex]);
		_animator.SetBool("MoreText", _keys.Length > 1);
		
		_speechBubble.gameObject.SetActive (true);
	}

	public void SpeechChange()
	{
		_animator.SetTrigger("SpeechChange");
	}

    // ******************************
    // Events
    // ******************************
    private void HandleDismissClick()
	{
		// Clicks are ignored until one of the Show methods has run.
		if( _keys == null )
		{
			return;
		}

		if( this.onMessageDismiss != null )
		{
			this.onMessageDismiss();
		}

		_messageIndex++;

		if(_messageIndex < _keys.Length)
		{
			if( _isKeys )
			{
				_content.text = Game.instance.GetString(_keys[_messageIndex]);
			}
			else
			{
				_content.text = Game.instance.ParseString(_keys[_messageIndex]);
			}

			_animator.SetTrigger("SpeechChange");
			// With three pages, the second click sets the index to 2, which equals Length-1, so
			// MoreText turns false.
			_animator.SetBool("MoreText", _messageIndex != _keys.Length - 1);
		}
		else
		{
			_speechBubble.gameObject.SetActive (false);

			if( _onComplete != null )
			{
				_onComplete();
			}
		}
	}
}
