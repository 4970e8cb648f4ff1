/*
 * A task card in the queue. It styles its header and stamps by task type, forwards button clicks
 * and entry into the animator's "Hidden" state to onClick and onHidden with itself as the
 * argument, and drives animator parameters for hover, disabled state, queue slot and expiry.
 * _enabled is kept apart from the animator, so Enabled and Disabled still take effect before the
 * animator is initialized, and OnEnable pushes the value back to the animator.
 */
using System;
using Filament.Util;
using UnityEngine;
using UnityEngine.UI;

public class QueuedTaskControl : MonoBehaviour {
#pragma warning disable 0649
    [SerializeField] private Image _headerColor;
    [SerializeField] private Text _headerText;
    [SerializeField] private Animator _animator;
    [SerializeField] private Animator _animatorTutorial;

    [SerializeField] private Button _button;

    [SerializeField] private Transform _presidentStamp;
    [SerializeField] private Transform _stateStamp;

    [SerializeField] private PointerListeners _listeners;
#pragma warning restore 0649

    public Action<QueuedTaskControl> onClick;
    public Action<QueuedTaskControl> onHidden;

    public string taskId { get; set; }
    /// <summary>
    /// Holds the true disabled state. It also blocks hover while the card is disabled.
    /// </summary>
    private bool _enabled;

    private void Awake() {
        _button.onClick.AddListener(HandleOnButtonClick);
        _listeners.onEnter += HandlePointerEnter;
        _listeners.onExit += HandlePointerExit;
        _enabled = true;
    }

    private void OnEnable() {
        StateListener listener = StateListener.Find(_animator, "Hidden");
        // Setting this to null keeps repeated enables from stacking HandleOnHidden, but it also
        // removes any other subscribers to this listener.
        listener.onStateEnter = null; // Clear any existing listeners
        listener.onStateEnter += HandleOnHidden;

        // Restores the disabled state that Enabled or Disabled could not apply while the animator
        // was uninitialized.
        _animator.SetBool("Disabled", !_enabled);
    }

    public void Wave() {
        _animator.SetTrigger("Wave");
    }

    public void ShowTutorial() {
        _animatorTutorial.SetBool("Tutorial/On", true);
    }

    public void HideTutorial() {
        _animatorTutorial.SetBool("Tutorial/On", false);
    }

    /// <summary>
    /// Does nothing when the card is already enabled, so repeated calls never re-set parameters.
    /// </summary>
    public void Enabled() {
        if (!_enabled) {
            _enabled = true;

            if (_animator.isInitialized) {
                _animator.SetBool("Disabled", false);
            }
        }
    }

    public void Disabled() {
        if (_enabled) {
            _enabled = false;

            if (_animator.isInitialized) {
                _animator.SetBool("Disabled", true);
                // Clears Hover so a card disabled under the pointer does not stay highlighted.
                _animator.SetBool("Hover", false);
            }
        }
    }

    private void HandlePointerEnter() {
        if (_enabled && _animator.isInitialized) {
            _animator.SetBool("Hover", true);
        }
    }

    private void HandlePointerExit() {
        if (_enabled && _animator.isInitialized) {
            _animator.SetBool("Hover", false);
        }
    }

    private void HandleOnHidden(StateListener listener) {
        if (onHidden != null) {
            onHidden(this);
        }
    }

    private void HandleOnButtonClick() {
        if (onClick != null) {
            onClick(this);
        }
    }

    /// <summary>
    /// Bill and Military hide both stamps. Diplomacy shows at most one stamp, chosen by
    /// selectedDelegate. Any other type leaves the header and stamps unchanged.
    /// </summary>
    public void SetType(BaseTaskContent content) {
        Settings.Tasks settings = SettingsManager.instance.settings.tasks;

        if (content.type == TaskType.Bill) {
            _headerText.text = settings.bill.headerText;
            _headerColor.color = settings.bill.headerColor;
            _presidentStamp.gameObject.SetActive(false);
            _stateStamp.gameObject.SetActive(false);
        }
        else if (content.type == TaskType.Military) {
            _headerText.text = settings.military.headerText;
            _headerColor.color = settings.military.headerColor;
            _presidentStamp.gameObject.SetActive(false);
            _stateStamp.gameObject.SetActive(false);
        }
        else if (content.type == TaskType.Diplomacy) {
            // The casts give null, and the next access throws, unless the content is a
            // DiplomacyTaskContent and the session state is a DiplomacyTaskState.
            DiplomacyTaskContent diplomacy = content as DiplomacyTaskContent;

            if (diplomacy.warState == WarState.War) {
                _headerText.text = settings.war.headerText;
                _headerColor.color = settings.war.headerColor;
            }
            else {
                _headerText.text = settings.peace.headerText;
                _headerColor.color = settings.peace.headerColor;
            }

            DiplomacyTaskState state = Game.instance.session.GetTask(content.id) as DiplomacyTaskState;
            _presidentStamp.gameObject.SetActive(state.selectedDelegate == DiplomacyTaskState.SelectedDelegate.President);
            _stateStamp.gameObject.SetActive(state.selectedDelegate == DiplomacyTaskState.SelectedDelegate.SecretaryOfState);
        }
    }

    /// <summary>
    /// Calls made before the animator is initialized are dropped and not replayed.
    /// </summary>
    public void SetSlot(int slotIndex) {
        if (_animator.isInitialized) {
            _animator.SetInteger("QueuePosition", slotIndex);
        }
    }

    public void Expire() {
        if (_animator.isInitialized) {
            _animator.SetBool("Expired", true);
        }
    }
}
