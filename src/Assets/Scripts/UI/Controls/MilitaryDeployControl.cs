/*
 * Lets the player pick one of five armed forces from a toggle group and confirm it with an assign
 * button. ShowForceControls clears every toggle, disables assign and opens the panel.
 * HideForceControls closes it and freezes selection. Toggle changes report their force through
 * onForceSelected, and assign reports the stored force through onForceAssigned.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utils;

public class MilitaryDeployControl : MonoBehaviour
{
    [Serializable]
    public class MilitaryContainer
    {
        public ToggleGroup toggleGroup;
        public Toggle toggleArmy;
        public Toggle toggleNavy;
        public Toggle toggleAirForce;
        public Toggle toggleMarines;
        public Toggle toggleCoastGuard;
        public Button buttonAssign;
    }

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private MilitaryContainer _military;

    public Action<MilitaryTaskContent.ArmedForce> onForceSelected;
    public Action<MilitaryTaskContent.ArmedForce> onForceAssigned;

    private MilitaryTaskContent.ArmedForce? _selectedForce;
    /// <summary>
    /// False after HideForceControls, so toggle events while hidden change nothing.
    /// </summary>
    private bool _canChangeForce;

    private void Awake()
    {
        _military.buttonAssign.onClick.AddListener(HandleOnAssignMilitaryClick);
        // The toggle's new value is ignored, so a toggle turning off also calls the handler with
        // its own force; the duplicate check there drops it when that force is already selected.
        _military.toggleArmy.onValueChanged.AddListener((a) => HandleOnArmedForceClick(MilitaryTaskContent.ArmedForce.Army));
        _military.toggleNavy.onValueChanged.AddListener((a) => HandleOnArmedForceClick(MilitaryTaskContent.ArmedForce.Navy));       
        _military.toggleAirForce.onValueChanged.AddListener((a) => HandleOnArmedForceClick(MilitaryTaskContent.ArmedForce.Airforce));
        _military.toggleMarines.onValueChanged.AddListener((a) => HandleOnArmedForceClick(MilitaryTaskContent.ArmedForce.Marines)); 
        _military.toggleCoastGuard.onValueChanged.AddListener((a) => HandleOnArmedForceClick(MilitaryTaskContent.ArmedForce.CoastGuard));
    }

    public void HideForceControls()
    {
        _animator.SetBool("On", false);
        _canChangeForce = false;
    }

    public void ShowForceControls()
    {
        // Resetting the toggles can fire their handlers; _canChangeForce and _selectedForce are
        // set afterwards, so any selection recorded during the reset is discarded.
        _military.toggleGroup.SetAllTogglesOff();
        _military.toggleArmy.isOn = false;
        _military.toggleNavy.isOn = false;
        _military.toggleAirForce.isOn = false;
        _military.toggleMarines.isOn = false;
        _military.toggleCoastGuard.isOn = false;
        _military.buttonAssign.interactable = false;
        _animator.SetBool("On", true);
        _canChangeForce = true;
        _selectedForce = null;
    }

    private void HandleOnArmedForceClick(MilitaryTaskContent.ArmedForce armedForce)
    {
        if (!_canChangeForce)
        {
            return;
        }

        // Reselecting the current force neither re-fires onForceSelected nor re-evaluates the
        // assign button.
        if (_selectedForce == armedForce)
        {
            return;
        }

        _selectedForce = armedForce;

        // Assign is enabled only while some toggle in the group is on; a toggle turning off with
        // nothing else on disables it.
        if (_military.toggleGroup.AnyTogglesOn())
        {
            _military.buttonAssign.interactable = true;
        }
        else
        {
            _military.buttonAssign.interactable = false;
        }

        if (onForceSelected != null)
        {
            onForceSelected(armedForce);
        }
    }

    private void HandleOnAssignMilitaryClick()
    {
        if (onForceAssigned != null)
        {
            // Assign only becomes interactable after a force has been stored, so Value is set
            // whenever the button can be clicked.
            onForceAssigned(_selectedForce.Value);
        }
    }
}
