/*
 * A credits screen whose only behaviour is hiding itself through the base view when its back
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreditsView : BaseView
{
	// ******************************
	// Inspector Fields
	// ******************************
	[SerializeField] private Button _buttonBack = null;

	// ******************************
	// MonoBehaviour Methods
	// ******************************
	private void Awake()
	{
		_buttonBack.onClick.AddListener(HandleBackButtonClick);
	}
	
	// ******************************
	// Event Handlers
	// ******************************
	private void HandleBackButtonClick()
	{
		Hide ();
	}
}
