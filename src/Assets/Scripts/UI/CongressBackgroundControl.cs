/*
 * Sets up the congress background from the current session: the player's avatar as a full
 * front-facing avatar, and the vice president and house speaker as head models only. Heads are
 * picked by indexing the head prefab array with the AvatarType value. SetHudMode moves the right
 * edge of this rect to leave room for the HUD.
 */
using UnityEngine;
using Utils;

public class CongressBackgroundControl : MonoBehaviour
{
    [SerializeField]
    private Transform _houseSpeakerMount;
    [SerializeField]
    private Transform _vpMount;
    [SerializeField]
    private Transform _avatarMount;
    [SerializeField]
    private AvatarFrontControl _frontFacingPrefab;
    [SerializeField]
    private GameObject[] _headPrefabs;
    private AvatarFrontControl _avatarFrontControl;
    
    public AvatarFrontControl avatarFrontControl
    {
        get { return _avatarFrontControl; }
    }
    
    private void Awake()
    {
        // Mounted once in Awake; OnEnable then updates it from the session each time the
        // background is shown.
        _avatarFrontControl = Util.Mount<AvatarFrontControl>(_frontFacingPrefab, _avatarMount);
    }
    
    private void OnEnable()
    {
        GameSession session = Game.instance.session;
        
        SetAvatar(session.avatar);
        SetVPAvatar(session.vpAvatar);
        SetHouseSpeakerAvatar(session.houseSpeakerAvatar);
    }
    
    /// <summary>
    /// Sets the rect's right offset to 0 when enabled and to 380 otherwise.
    /// </summary>
    public void SetHudMode(bool enabled)
    {
        RectTransform rectTransform = transform as RectTransform;
        
        if (enabled)
        {
            Vector2 offsetMax = rectTransform.offsetMax;
            offsetMax.x = 0f;
            rectTransform.offsetMax = offsetMax;
        }
        else
        {
            Vector2 offsetMax = rectTransform.offsetMax;
            offsetMax.x = 380f;
            rectTransform.offsetMax = offsetMax;
        }
    }
    
    private void SetAvatar(AvatarType avatar)
    {
        _avatarFrontControl.SetAvatar(avatar);
    }
    
    private void SetVPAvatar(AvatarType avatar)
    {
        // Destroy old avatar
        foreach (Transform t in _vpMount)
        {
            DestroyImmediate(t.gameObject);
        }
        
        // Create avatar for head only
        Util.Mount(_headPrefabs[(int)avatar], _vpMount);
    }
    
    private void SetHouseSpeakerAvatar(AvatarType avatar)
    {
        // Destroy old avatar
        foreach (Transform t in _houseSpeakerMount)
        {
            DestroyImmediate(t.gameObject);
        }
        
        // Create avatar for head only
        GameObject newHead = Util.Mount(_headPrefabs[(int)avatar], _houseSpeakerMount);
        // The head model must contain a child named "Neck", searched at any depth, so it can be
        // hidden.
        GameObject neck = Util.FindChildRecursively(newHead.transform, "Neck").gameObject;
        neck.SetActive(false); // Disable neck to prevent clipping inside of suit torso
    }
}
