/*
 * Shows a certificate built from the current session's statistics, together with a generic message
 * that explains how to save it. The content is gathered in Show and kept, so the print handler can
 * pass the same content to the printer object created in Awake. The back buttons only hide the
 * view.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CertificateView : BaseView
{
	[SerializeField]
	private CertificatePrinter _certificatePrinterPrefab;
	[SerializeField]
	private CertificateControl _certificate;
	[SerializeField]
	private Button _buttonFullscreenBack;
	[SerializeField]
	private Button _buttonBack;
	[SerializeField]
	private Button _buttonPrint;
	
	private AvatarControl _avatarFemale;
	private AvatarControl _avatarMale;
	private CertificateControl.Content _content;
	private CertificatePrinter _certificatePrinter;

	private void Awake()
	{
		_buttonBack.onClick.AddListener(HandleBackClick);
		_buttonFullscreenBack.onClick.AddListener(HandleBackClick);
		_buttonPrint.onClick.AddListener(HandlePrintClick);
		// Instantiated without a parent, so it lives outside this view's hierarchy and OnDestroy
		// has to destroy it explicitly.
		_certificatePrinter = Instantiate(_certificatePrinterPrefab);
		_certificatePrinter.transform.localPosition = Vector3.zero;
		_certificatePrinter.transform.rotation = Quaternion.Euler(Vector3.zero);
		_certificatePrinter.transform.localScale = Vector3.one;
	}

	private void OnDestroy()
	{
		if (_certificatePrinter != null)
		{
			Destroy(_certificatePrinter.gameObject);
			_certificatePrinter = null;
		}
	}

	public override bool Show()
	{
		if (!base.Show())
		{
			return false;
		}
		
		GameSession session = Game.instance.session;

		_content = new CertificateControl.Content();
		_content.difficulty = session.difficulty;
		_content.avatar = session.avatar;
		_content.gender = session.gender;
		// TimeSpan.Parse throws a FormatException when session.playtime is not in a parseable time
		// format, and this happens after base.Show has already activated the view.
		_content.playtime = TimeSpan.Parse(session.playtime);
		_content.impactPoints = session.impactPoints;
		_content.date = DateTime.Now;
		_content.issue = session.issue;
		// The agenda counts as achieved only when support equals the maximum exactly; with a
		// maximum of 5, support 5 gives true and 4 gives false.
		int numMegasigns = SettingsManager.instance.settings.generalSettings.maxAgendaSupport;
		_content.achievedAgenda = session.agendaSupport == numMegasigns;
		_content.billsSignedCorrectly = session.billsSignedCorrectly;
		_content.billsSignedIncorrectly = session.billsSignedIncorrectly;
		_content.linesVetoed = session.badPoliciesVetoed;
		_content.lawsDelegatedCorrectly = session.lawsDelegatedCorrectly;
		_content.lawsDelegatedIncorrectly = session.lawsDelegatedIncorrectly;
		_content.diplomaticMissionsCorrect = session.correctDiplomacies;
		_content.diplomaticMissionsIncorrect = session.incorrectDiplomacies;
		_content.militaryActionsCorrect = session.correctMilitaryActions;
		_content.militaryActionsIncorrect = session.incorrectMilitaryActions;
		// A warEndTurn of 0 or more marks the war as resolved; -1 or below does not.
		_content.warResolved = session.warEndTurn > -1;
		_certificate.SetContent(_content);

		GenericMessageView genericMessageView = ViewManager.instance.GetView<GenericMessageView>();
		genericMessageView.Show(
			"Your Certificate", 
			"Here is your certificate! You can use your device's screenshot command to save it to your image gallery. When you're done, tap the certificate to close it.", 
			"CONTINUE", 
			null);

		// Only the fullscreen back button stays visible, so tapping the certificate closes the
		// view, while the back and print buttons are hidden.
		_buttonBack.gameObject.SetActive(false);
		_buttonPrint.gameObject.SetActive(false);
		_buttonFullscreenBack.gameObject.SetActive(true);

		return true;
	}

	private void HandleBackClick()
	{
		Hide();
	}

	private void HandlePrintClick()
	{
		_certificatePrinter.Print(_content);
	}
}
