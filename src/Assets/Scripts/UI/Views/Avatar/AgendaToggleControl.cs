/*
 * Wraps a UI Toggle so that its Animator's "hover" and "selected" flags follow pointer events from
 * PointerListeners, and raises onClick when a press is released over the control. Enter and exit
 * track whether the pointer is over the control, down and up track whether it is pressed, and the
 * release handler combines both flags to decide whether the press counts as a click.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class AgendaToggleControl : MonoBehaviour 
{
	[SerializeField]
	private Toggle _toggle;
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private PointerListeners _pointerListeners;
	
	/// <summary>
	/// Raised from HandlePointerUp only when the toggle is interactable and the pointer is still
	/// over it on release; the sender is passed so one handler can serve several toggles.
	/// </summary>
	public Action<AgendaToggleControl> onClick;
	
	private bool _isSelected;
	private bool _isOver;
	private bool _isDown;

	public bool isOn
	{
		get { return _toggle.isOn; }
		set { _toggle.isOn = value; }
	}

	public bool interactable
	{
		get { return _toggle.interactable; }
		set
		{
			_toggle.interactable = value;
			// Animator parameters are written only once the animator is initialized; changing
			// interactable in either direction also clears hover and selection.
			if (_animator.isInitialized)
			{
				_animator.SetBool("hover", false);
			}
			
			isSelected = false;
		}
	}
	
	public bool isSelected
	{
		get { return _isSelected; }
		set
		{
			_isSelected = value;
			if (_animator.isInitialized)
			{
				_animator.SetBool("selected", _isSelected);
			}
		}
	}
	
	private void Awake()
	{
		isSelected = false;
		_isOver = false;
		_isDown = false;
		
		_pointerListeners.onEnter += HandlePointerEnter;
		_pointerListeners.onExit += HandlePointerExit;
		_pointerListeners.onDown += HandlePointerDown;
		_pointerListeners.onUp += HandlePointerUp;
	}
	
	private void HandlePointerEnter()
	{
		_isOver = true;
	}
	
	private void HandlePointerExit()
	{
		_isOver = false;
		// While the button is held, leaving does not clear hover; HandlePointerUp clears it
		// instead if the pointer is outside on release.
		if (_toggle.interactable && !_isDown && _animator.isInitialized)
		{
			_animator.SetBool("hover", false);
		}
	}
	
	private void HandlePointerDown()
	{
		_isDown = true;
	}
	
	private void HandlePointerUp()
	{
		_isDown = false;
		if (!_isOver && _animator.isInitialized)
		{
			_animator.SetBool("hover", false);
		}
		
		if (_toggle.interactable && _isOver)
		{
			// Only a toggle that is currently off becomes selected, but an already-on toggle still
			// fires onClick.
			if (!_toggle.isOn)
			{
				isSelected = true;
			}
			
			if (onClick != null)
			{
				onClick(this);
			}
		}
	}
}
