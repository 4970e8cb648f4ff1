/*
 * Drives a front-facing avatar: SetAvatar swaps the head model under the head mount and picks the
 * body variant, while LoopingTalk, Talk and Bobble set animator parameters so that one talk or
 * idle state is active at a time. The looping-talk flag is kept so OnEnable can reapply it after
 * restarting the animator, and it is cleared on disable.
 */
using UnityEngine;
using System.Collections;
using Utils;

public class AvatarFrontControl : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Transform _headMount;
    [SerializeField]
    private GameObject[] _headPrefabs;
    private AvatarType _avatar;
    /// <summary>
    /// Last value passed to LoopingTalk; OnEnabled_CR writes it back to "Newscast/Chat" after the
    /// animator object is re-activated.
    /// </summary>
    private bool _isLoopingTalk;
    
    private void Awake()
    {
        _isLoopingTalk = false;
    }
    
    private void OnEnable()
    {        
        StartCoroutine(OnEnabled_CR());
    }
    
    /// <summary>
    /// Turns the animator object off for one frame and on again, then sets "Body" to 1 for avatar
    /// values below 6 and to 2 otherwise, so value 3 gives 1 and value 7 gives 2.
    /// </summary>
    private IEnumerator OnEnabled_CR()
    {        
        _animator.gameObject.SetActive(false);
        
        yield return new WaitForEndOfFrame();
        
        _animator.gameObject.SetActive(true);
        
        _animator.SetInteger("Body", (int)_avatar < 6 ? 1 : 2);
        _animator.SetBool("Newscast/Chat", _isLoopingTalk);
    }
    
    private void OnDisable()
    {
        _isLoopingTalk = false;
    }
    
    public void SetAvatar(AvatarType avatar)
    {
        _avatar = avatar;
        
        // Walks the children backwards so that destroying one at once does not shift the indexes
        // still to be visited.
        for (int i = _headMount.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(_headMount.GetChild(i).gameObject);
        }
        
        // The enum value indexes the head prefab array, so the array order must follow AvatarType.
        GameObject newHead = Util.Mount(_headPrefabs[(int)avatar], _headMount);
        newHead.name = "HeadPrefab";
        
        // Handles case that OnEnable may not have been called (because we are disabled in prefab)
        if (_animator.isInitialized)
        {
            _animator.SetInteger("Body", (int)_avatar < 6 ? 1 : 2);
        }
    }
    
    /// <summary>
    /// Clears "Bobble/Idle" so looping talk and idle bobbing are never both set; the flag is stored
    /// for the next enable.
    /// </summary>
    public void LoopingTalk(bool active)
    {
        _isLoopingTalk = active;
        _animator.SetBool("Bobble/Idle", false);
        _animator.SetBool("Newscast/Chat", active);
    }
    
    public void Talk()
    {
        _animator.SetBool("Bobble/Idle", false);
        _animator.SetBool("Newscast/Chat", false);
        // Both state bools are cleared first so the one-shot "Bobble/Chat1" trigger plays from a
        // neutral state.
        _animator.SetTrigger("Bobble/Chat1");
    }
    
    public void Bobble(bool active)
    {
        _animator.SetBool("Newscast/Chat", false);
        _animator.SetBool("Bobble/Idle", active);
    }
}
