/*
 * Builds one avatar choice slot: Awake empties the mount, places a fresh front-facing avatar there
 * and sets it to the serialized avatar type. The read-only properties expose the slot's position,
 * toggle, animator and avatar to the selection screen.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class AvatarSelectionControl : MonoBehaviour
{
    [SerializeField]
    private Transform _avatarMount;
    [SerializeField]
    private AvatarFrontControl _avatarPrefab;
    [SerializeField]
    private int _position;
    [SerializeField]
    private AvatarType _avatar;
    [SerializeField]
    private Toggle _toggle;
    [SerializeField]
    private Animator _animator;
    /// <summary>
    /// Created in Awake, so it is null until Awake has run.
    /// </summary>
    private AvatarFrontControl _avatarFrontControl;
    
    public int position
    {
        get { return _position; }
    }
    
    public AvatarType avatar
    {
        get { return _avatar; }
    }
    
    public Toggle toggle
    {
        get { return _toggle; }
    }
    
    public Animator animator
    {
        get { return _animator; }
    }
    
    public AvatarFrontControl avatarFrontControl
    {
        get { return _avatarFrontControl; }
    }
    
    private void Awake()
    {
        // Backwards loop so immediate destruction does not shift the remaining child indexes.
        for (int i = _avatarMount.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(_avatarMount.GetChild(i).gameObject);
        }
        
        _avatarFrontControl = Util.Mount<AvatarFrontControl>(_avatarPrefab, _avatarMount);
        _avatarFrontControl.SetAvatar(_avatar);
    }
}
