/*
 * Runs a building's tooltip: a completed press on the small or large tooltip expands it, another
 * press on the expanded tooltip sends the player to the building, and a mouse press outside the
 * small tooltip's rectangle collapses it. The icons and tint images also follow the building's
 * availability.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class BuildingTooltipControl : MonoBehaviour
{
    [SerializeField]
    private PointerListeners _buildingListeners;
    [SerializeField]
    private PointerListeners _tooltipListeners;
    [SerializeField]
    private PointerListeners _largeTooltipListeners;
    [SerializeField]
    private BuildingControl _building;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Image[] _tintImages;
    [SerializeField]
    private Image[] _icon;
    [SerializeField]
    private float _iconUnavailableAlpha;
    [SerializeField]
    private Color _availableColor;
    [SerializeField]
    private Color _unavailableColor;
    [SerializeField]
    private Text _textLabel;
    private bool _isDown;
    private bool _isActive;
    private bool _isOver;
    private bool _enteredLargeTooltip;
    
    private void Awake()
    {
        _isOver = false;
        _enteredLargeTooltip = false;
        _building.onAvailableChange += HandleBuildingAvailabilityChange;
        _tooltipListeners.onDown += HandleTooltipDown;
        _tooltipListeners.onUp += HandleTooltipUp;
        _largeTooltipListeners.onDown += HandleTooltipDown;
        _largeTooltipListeners.onUp += HandleTooltipUp;
        
        // The label title comes from the help entry "Instructions_" followed by the department
        // name.
        _textLabel.text = ContentManager.instance.GetHelp("Instructions_" + _building.department).title;
    }
    
    private void Update()
    {
        if (_isActive)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // Only the small tooltip's rectangle is tested, using the main camera to map the
                // mouse position.
                if (!RectTransformUtility.RectangleContainsScreenPoint(_tooltipListeners.GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
                {
                    HideTooltip();
                }
            }
        }
    }
    
    /// <summary>
    /// Icons keep their colour and only change alpha (1 or the unavailable alpha); tint images keep
    /// their alpha and take the available or unavailable colour.
    /// </summary>
    private void HandleBuildingAvailabilityChange(bool available)
    {
        Color newColor = Color.black;
        foreach (Image image in _icon)
        {
            newColor = image.color;
            newColor.a = available ? 1f : _iconUnavailableAlpha;
            image.color = newColor;
        }
        
        foreach (Image image in _tintImages)
        {
            float alpha = image.color.a;
            newColor = available ? _availableColor : _unavailableColor;
            newColor.a = alpha;
            image.color = newColor;
        }
    }
    
    private void OnEnable()
    {
        _isDown = false;
        _isActive = false;
    }
    
    private void HandleTooltipDown()
    {
        _isDown = true;
    }
    
    /// <summary>
    /// A release counts only after a press on one of the tooltips, so releases with no matching
    /// press are ignored. The first tap expands the tooltip and the second goes to the building.
    /// </summary>
    private void HandleTooltipUp()
    {
        if (_isDown)
        {
            _isDown = false;
            
            if (_isActive)
            {
                _building.GotoBuilding();
                if (_building.isAvailable) { Game.instance.PlaySFX("click_to_move_indicator"); }
            }
            else
            {
                Game.instance.PlaySFX("tooltip_expand");
                
                _animator.SetBool("Tooltip", true);
                _isActive = true;
            }
        }
    }
    
    public void HideTooltip()
    {
        _animator.SetBool("Tooltip", false);
        _isActive = false;
    }
}
