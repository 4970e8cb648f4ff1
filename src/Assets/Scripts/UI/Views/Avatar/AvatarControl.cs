/*
 * Drives an avatar's Animator through integer Facing and Movement parameters and swaps its head
 * and hand visuals for a given avatar type. The last facing and movement are cached even when the
 * Animator is not yet initialized, so OnEnable can push them back to the Animator once it is.
 */
using UnityEngine;
using UnityEngine.UI;

public class AvatarControl : MonoBehaviour 
{
	public enum Facing
	{
		None,
		FrontLeft,
		FrontRight,
		BackRight,
		BackLeft
	}
	
	public enum Movement
	{
		Idle,
		Walking,
		IdleActive
	}
	
	[SerializeField]
	private Animator _animator;
	[SerializeField]
	private Transform _frontHeadMount;
	[SerializeField]
	private Transform _backHeadMount;
	[SerializeField]
	private Image[] _handImages;
	[SerializeField]
	private GameObject[] _frontHeads;
	[SerializeField]
	private GameObject[] _backHeads;
	[SerializeField]
	private Color[] _handColors;

	private Facing _lastFacing;
	private Movement _lastMovement;
	
	private void Awake()
	{
		_lastFacing = Facing.None;
		_lastMovement = Movement.Idle;
	}

	private void OnEnable()
	{
		if (_animator.isInitialized)
		{
			SetFacing(_lastFacing);
			SetMovement(_lastMovement);
		}
	}

	public void SetFacing(Facing facing)
	{
		_lastFacing = facing;
		if (_animator.isInitialized)
		{
			// The enum is cast to int, so the order of Facing members must match the Animator's
			// integer conditions, with None as 0.
			_animator.SetInteger("Facing", (int)facing);
		}
	}

	public void SetMovement(Movement movement)
	{
		_lastMovement = movement;
		if (_animator.isInitialized)
		{
			_animator.SetInteger("Movement", (int)movement);
		}
	}
	
	public void SetAvatar(AvatarType avatar)
	{
		// DestroyImmediate removes old heads at once, so only the newly mounted head sits under
		// each mount.
		foreach (Transform child in _frontHeadMount)
		{
			DestroyImmediate(child.gameObject);
		}
		
		// The AvatarType's int value indexes the head and colour arrays, so each array needs an
		// entry for every avatar value.
		MountHead(_frontHeads[(int)avatar], _frontHeadMount);
		
		foreach (Transform child in _backHeadMount)
		{
			DestroyImmediate(child.gameObject);
		}
		
		MountHead(_backHeads[(int)avatar], _backHeadMount);
		
		foreach (Image handImage in _handImages)
		{
			handImage.color = _handColors[(int)avatar];
		}
	}
	
	private void MountHead(GameObject prefab, Transform mount)
	{
		GameObject head = Instantiate(prefab);
		// The prefab's own local position is captured before reparenting and restored after it,
		// while scale and rotation are reset to identity.
		Vector3 position = head.transform.localPosition;
		head.transform.SetParent(mount, false);
		head.transform.localPosition = position;
		head.transform.localScale = Vector3.one;
		head.transform.localRotation = Quaternion.Euler(Vector3.zero);
	}
}
