/*
 * Lets the player pick one focus issue from the issues ContentManager gives. Awake builds one
 * toggle per issue and keeps it in step with _issues by index. Show resets every toggle and
 * disables confirm. A click turns the other toggles off, shows the clicked issue's name and
 * description, and enables confirm. Confirm stores the issue's type on the session, records it as
 * a braneVan stat when signed in, and hides the view.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Utils;

public class AgendaSelectionView : BaseView
{
	#region Inspector fields

	[SerializeField]
	private Button _buttonConfirm;
	[SerializeField]
	private Transform _agendaMount;
	[SerializeField]
	private AgendaToggleControl _agendaTogglePrefab;
	[SerializeField]
	private Text _issueName;
	[SerializeField]
	private Text _issueDescription;

	#endregion

	#region Members

	// One toggle per issue, in the order of the issues
	private List<AgendaToggleControl> _agendaToggles;
	/// <summary>
	/// Same index as _agendaToggles: the toggle at index i stands for _issues[i].
	/// </summary>
	private List<IssueContent> _issues;
	/// <summary>
	/// The toggle last clicked. Show sets it to null and disables confirm, so confirm can't be used
	/// until a click sets it again.
	/// </summary>
	private AgendaToggleControl _selectedAgenda;

	#endregion

	#region MonoBehaviour methods

	private void Awake()
	{
		_agendaToggles = new List<AgendaToggleControl>();
		_issues = new List<IssueContent>();

		// The toggles are built only once, in Awake, so issues must be loaded before this view
		// wakes.
		foreach (IssueContent issue in ContentManager.instance.GetIssues())
		{
			AgendaToggleControl agendaToggle = Util.Mount(_agendaTogglePrefab, _agendaMount);
			agendaToggle.name = issue.type.ToString();
			agendaToggle.onClick += HandleAgendaClick;

			_agendaToggles.Add(agendaToggle);
			_issues.Add(issue);
		}

		_buttonConfirm.onClick.AddListener(HandleConfirmClick);
	}

	#endregion

	#region Show

	public override bool Show()
	{
		if (!base.Show())
		{
			return false;
		}

		// Making a toggle interactable also clears its selected state.
		foreach (AgendaToggleControl agendaToggle in _agendaToggles)
		{
			agendaToggle.interactable = true;
			agendaToggle.isOn = false;
		}

		_selectedAgenda = null;
		_issueName.text = string.Empty;
		_issueDescription.text = string.Empty;
		_buttonConfirm.interactable = false;
		return true;
	}

	#endregion

	#region Event handlers

	private void HandleAgendaClick(AgendaToggleControl control)
	{
		foreach (AgendaToggleControl agendaToggle in _agendaToggles)
		{
			if (agendaToggle != control)
			{
				agendaToggle.isOn = false;
				agendaToggle.isSelected = false;
			}
		}

		control.isOn = true;
		control.isSelected = true;
		_selectedAgenda = control;

		// IndexOf finds the toggle's slot in the parallel lists. For example, the third toggle
		// built maps to _issues[2].
		IssueContent issue = _issues[_agendaToggles.IndexOf(control)];
		_issueName.text = issue.name;
		_issueDescription.text = issue.description;

		_buttonConfirm.interactable = true;
	}

	private void HandleConfirmClick()
	{
		// Confirm is only enabled by a click, which sets _selectedAgenda, so the lookup has a
		// selection here.
		IssueContent issue = _issues[_agendaToggles.IndexOf(_selectedAgenda)];
		Game.instance.session.issue = issue.type;

		if (WebManager.instance.isLoggedIn)
		{
			WebManager.instance.SetStat("Focus Issue", issue.name);
		}

		// Disabled again so that a second press before Hide cannot store the issue twice.
		_buttonConfirm.interactable = false;
		Hide();
	}

	#endregion
}
