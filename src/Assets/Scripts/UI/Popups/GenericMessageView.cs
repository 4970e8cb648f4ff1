/*
 * Shows a popup with either one acknowledge button or a two-choice prompt, and keeps a callback
 * for each visible button until it is clicked. Each Show overload sets the header and body text,
 * relabels the buttons and switches which ones are active. Each click handler hides the view
 * first. It then clears its stored callback before invoking it, so a callback that reopens the
 * popup with a new callback keeps that new one. Awake wires the three buttons once.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericMessageView : BaseView 
{
	[SerializeField] private Text _header;
	[SerializeField] private Text _content;

	[SerializeField] private Button _noButton;
	[SerializeField] private Button _yesButton;
	[SerializeField] private Button _okayButton;

	private System.Action _onOkayClick;
	private System.Action _onNoClick;
	private System.Action _onYesClick;

	void Awake()
	{
		_okayButton.onClick.AddListener(OnGenericMessageOkayClick);
		_noButton.onClick.AddListener(OnGenericMessageNoClick);
		_yesButton.onClick.AddListener(OnGenericMessageYesClick);
	}

	public void Show(string title, string message, string okayString, System.Action onDismiss = null)
	{
		base.Show();
		gameObject.SetActive(true);

		_header.text = title;
		_content.text = message;
		_onOkayClick = onDismiss;

		// Passing true lets GetComponentInChildren find the label even when the child holding it
		// is inactive.
		_okayButton.GetComponentInChildren<Text>(true).text = okayString;

		_okayButton.gameObject.SetActive(true);
		_noButton.gameObject.SetActive(false);
		_yesButton.gameObject.SetActive(false);
	}

	/// <summary>
	/// With useBlueNo, the cancel choice is placed on the okay button and routed through
	/// _onOkayClick, and the no button stays hidden. Otherwise the dedicated no button and
	/// _onNoClick are used.
	/// </summary>
	public void Show(string title, string message, string noString, string yesString, System.Action onCancel = null, System.Action onAccept = null, bool useBlueNo = false)
	{
		base.Show();
		gameObject.SetActive(true);

		_header.text = title;
		_content.text = message;

		if(useBlueNo)
		{
			_onOkayClick = onCancel;
			_onYesClick = onAccept;

			_okayButton.GetComponentInChildren<Text>(true).text = noString;
			_yesButton.GetComponentInChildren<Text>(true).text = yesString;

			_okayButton.gameObject.SetActive(true);
			_noButton.gameObject.SetActive(false);
			_yesButton.gameObject.SetActive(true);
		}
		else
		{
			_onNoClick = onCancel;
			_onYesClick = onAccept;

			_noButton.GetComponentInChildren<Text>(true).text = noString;
			_yesButton.GetComponentInChildren<Text>(true).text = yesString;

			_okayButton.gameObject.SetActive(false);
			_noButton.gameObject.SetActive(true);
			_yesButton.gameObject.SetActive(true);
		}

	}

	private void OnGenericMessageOkayClick()
	{
		// Hide runs before the callback, so anything the callback opens appears after this popup
		// is already hidden.
		Hide();

		if (_onOkayClick != null)
		{
			System.Action onOkayClick = _onOkayClick;
			_onOkayClick = null;
			onOkayClick();
		}
	}

	private void OnGenericMessageNoClick()
	{
		Hide();

		if (_onNoClick != null)
		{
			System.Action onNoClick = _onNoClick;
			_onNoClick = null;
			onNoClick();
		}
	}

	private void OnGenericMessageYesClick()
	{
		Hide();

		if (_onYesClick != null)
		{
			System.Action onYesClick = _onYesClick;
			_onYesClick = null;
			onYesClick();
		}
	}
}
