/*
 * Plays the congress cutscene. On show it mounts the player's avatar and iso heads for the vice
 * president and house speaker, and starts the player walking a frame later. It hides itself when
 * the Animator enters the state watched by the "Complete" listener.
 */
using UnityEngine;
using System.Collections;
using Filament.Util;
using Utils;

public class CongressCutsceneView : BaseView
{
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private Transform _houseSpeakerMount;
	[SerializeField]
	private Transform _vpMount;
	[SerializeField]
	private GameObject[] _isoHeads;
	[SerializeField]
	private Transform _playerMount;
	[SerializeField]
	private AvatarControl _femaleAvatarPrefab;
	[SerializeField]
	private AvatarControl _maleAvatarPrefab;
	private AvatarControl _avatarControl;
	
	public override bool Show()
	{
		if (!base.Show())
		{
			return false;
		}
		
		StateListener completeListener = StateListener.Find(_animator, "Complete");
		// Clearing the delegate before adding stops handlers piling up over repeated shows, so
		// HandleComplete runs once per state entry.
		completeListener.onStateEnter = null;
		completeListener.onStateEnter += HandleComplete;
		
		GameSession session = Game.instance.session;
		SetAvatar(session.avatar);
		SetVPAvatar(session.vpAvatar);
		SetHouseSpeakerAvatar(session.houseSpeakerAvatar);
		
		StartCoroutine(Show_CR());

		Game.instance.PlaySFX("congress_establishing_shot");
		return true;
	}
	
	public override bool Hide()
	{
		if (!base.Hide())
		{
			return false;
		}

		return true;
	}
	
	private IEnumerator Show_CR()
	{
		// Gives the freshly mounted avatar's Animator a frame to initialize, because AvatarControl
		// skips Animator writes until it is.
		yield return 0;
		_avatarControl.SetFacing(AvatarControl.Facing.FrontRight);
		_avatarControl.SetMovement(AvatarControl.Movement.Walking);
	}
	
	private void HandleComplete(StateListener listener)
	{
		Hide();
	}
	
	private void SetAvatar(AvatarType avatar)
	{
		foreach (Transform child in _playerMount)
		{
			DestroyImmediate(child.gameObject);
		}
		
		// Avatar values before Avatar6 use the female body prefab and the others the male one; the
		// mounted AvatarControl is kept for Show_CR.
		_avatarControl = Util.Mount(avatar < AvatarType.Avatar6 ? _femaleAvatarPrefab : _maleAvatarPrefab, _playerMount);
		_avatarControl.SetAvatar(avatar);
	}
	
	private void SetVPAvatar(AvatarType avatar)
	{
		foreach (Transform child in _vpMount)
		{
			DestroyImmediate(child.gameObject);
		}
		
		// The avatar's int value indexes _isoHeads, which the VP and speaker mounts both draw
		// from.
		Util.Mount(_isoHeads[(int)avatar], _vpMount);
	}
	
	private void SetHouseSpeakerAvatar(AvatarType avatar)
	{
		foreach (Transform child in _houseSpeakerMount)
		{
			DestroyImmediate(child.gameObject);
		}
		
		Util.Mount(_isoHeads[(int)avatar], _houseSpeakerMount);
	}
}
