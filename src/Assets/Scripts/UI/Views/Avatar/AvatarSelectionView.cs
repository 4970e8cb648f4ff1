/*
 * Lets the player pick one of several avatar candidates and confirm the choice to start the game.
 * Turning a candidate's toggle on moves an animated marker to it and makes it bobble. The confirm
 * button stays disabled until a candidate is chosen. Confirming writes the avatar, a derived
 * gender and a random war nation into the session, hides this view and starts the first turn.
 */
using UnityEngine;
using System.Collections;
using System;
using Filament;
using UnityEngine.UI;

public class AvatarSelectionView : BaseView
{
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private Button _buttonConfirm;
	[SerializeField]
	private ToggleGroup _toggleGroup;
	[SerializeField]
	private AvatarSelectionControl[] _avatarControls;
	
	private AvatarSelectionControl _selectedCandidate;
	
	private void Awake()
	{
		for (int i = 0; i < _avatarControls.Length; i++)
		{
			// Each lambda needs its own copy of the index; capturing the loop variable i would
			// leave every listener reading its final value.
			int index = i;
			_avatarControls[i].toggle.onValueChanged.AddListener(
				(bool value) => { if (value) HandleCandidateClick(_avatarControls[index]); });
		}
		_buttonConfirm.onClick.AddListener(HandleConfirmClick);
	}
	
	public override bool Show()
	{
		if (!base.Show())
		{
			return false;
		}
		
		foreach (AvatarSelectionControl avatarControl in _avatarControls)
		{
			// Turning toggles off raises onValueChanged(false), which the listeners ignore.
			avatarControl.toggle.isOn = false;
		}

		Game.instance.PlayMusic(Game.MusicType.Menu);

		_buttonConfirm.interactable = false;
		return true;
	}
	
	private void HandleCandidateClick(AvatarSelectionControl control)
	{
		// StartCoroutine cannot run on an inactive object, so clicks that arrive while the view is
		// hidden are ignored.
		if (gameObject.activeInHierarchy)
		{
			if (_selectedCandidate != null)
			{
				_selectedCandidate.avatarFrontControl.Bobble(false);
			}
			
			_selectedCandidate = control;
			_buttonConfirm.interactable = true;
			
			StartCoroutine(HandleCandidateClick_Delay(control));
		}
	}
	
	private IEnumerator HandleCandidateClick_Delay(AvatarSelectionControl control)
	{
		control.avatarFrontControl.Bobble(true);
		_animator.SetInteger("MarkerPosition", control.position);
		// The end-of-frame waits put the Selected reset and set in separate frames, so the
		// animator sees false and then true.
		yield return new WaitForEndOfFrame();
		_animator.SetBool("Selected", false);
		yield return new WaitForEndOfFrame();
		_animator.SetTrigger("MarkerDraw");
		_animator.SetBool("Selected", true);
	}
	
	private void HandleConfirmClick()
	{
		Game.instance.session.avatar = _selectedCandidate.avatar;
		// Avatar values ordered before Avatar6 map to Female and the rest to Male;
		// CongressCutsceneView uses the same split to pick the body prefab.
		Game.instance.session.gender = _selectedCandidate.avatar < AvatarType.Avatar6 ? GenderType.Female : GenderType.Male;
		Game.instance.RandomizeSpeakerAndVp();

		string[] nationIds = ContentManager.instance.GetWarNationIds();
		// The int overload of Random.Range excludes the upper bound, so any index from 0 to
		// Length-1 can be chosen.
		Game.instance.session.warNationId = nationIds[UnityEngine.Random.Range(0, nationIds.Length)];

		Hide();
		
		ViewManager.instance.GetView<LoadingView>().Show();
		Game.instance.StartFirstTurn();
	}
}
