/*
 * Shows a disconnect dialog with a message and confirm and cancel buttons. If a gameplay view
 * exists, it pauses the turn timer and keeps it paused while open. Confirm in game shows an
 * attempting panel and sends a heartbeat, and the result is acted on only once both the heartbeat
 * and a three-second delay have finished, giving Connected or Failed. Cancel logs out of both
 * services. Either exit restores the timer if it had been running, hides the view and calls the
 * matching callback.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DisconnectionView : BaseView {
    // ================= Serialized Fields (assigned in inspector) =================

    [SerializeField]
    private Button _buttonConfirm;

    [SerializeField]
    private Button _buttonCancel;

    [SerializeField]
    private Text _textMessage;

    [SerializeField]
    private Text _textConfirm;

    [SerializeField]
    private Text _textCancel;

    [SerializeField]
    private Transform _message;

    [SerializeField]
    private Transform _reconnectFail;

    [SerializeField]
    private Transform _attempting;

    // ================== Private members ==================

    private bool _wasGameActive;
    private bool _delayComplete;
    private bool _heartbeatComplete;
    private bool _heartbeatSuccess;
    private bool _inGame;
    private Action _onSuccess;
    private Action _onFailure;

    // ================== Unity callbacks ==================

    void Awake() {
        _buttonConfirm.onClick.AddListener(HandleConfirmClick);
        _buttonCancel.onClick.AddListener(HandleCancelClick);
    }

    // ================== Public methods ==================

    public void Show(Action onSuccess, Action onFailure, string confirmText, string cancelText, string messageText = "Uh oh! You've been disconnected from the server!") {
        if(base.Show() == false) { return; }

        _onSuccess = onSuccess;
        _onFailure = onFailure;

        // In game when ViewManager returns a GameplayView; this decides whether the timer is
        // paused and whether confirm sends a heartbeat.
        _inGame = (ViewManager.instance.GetView<GameplayView>() != null);

        _textMessage.text = messageText;
        _textConfirm.text = confirmText;
        _textCancel.text = cancelText;

        _message.gameObject.SetActive(true);
        _reconnectFail.gameObject.SetActive(false);
        _attempting.gameObject.SetActive(false);

        _buttonCancel.interactable = true;
        _buttonConfirm.interactable = true;

        if (_inGame) {
            var timer = Game.instance.turnTimer;

            _wasGameActive = timer.active;

            // Hooking onStart catches anything that restarts the timer while the dialog is up, and
            // the handler stops it again.
            timer.onStart += HandleOnTimerStart;
            timer.Stop();
        }
    }

    // ================== Private methods ==================

    void HandleOnTimerStart(Utils.Timer timer) {
        // Records the timer as active so it is resumed when the dialog closes, even if it was
        // already stopped when Show ran.
        timer.Stop();
        _wasGameActive = true;
    }

    void HandleCancelClick() {
        if (_inGame) {
            var timer = Game.instance.turnTimer;

            timer.onStart -= HandleOnTimerStart;

            if (_wasGameActive) {
                timer.Start();
            }
        }

        _buttonCancel.interactable = false;
        _buttonConfirm.interactable = false;

        WebManager.instance.Logout();
        RalderaConnector.instance.Logout();

        Hide();

        if(_onFailure != null) {
            _onFailure();
        }
    }

    void HandleConfirmClick() {
        _message.gameObject.SetActive(false);
        _reconnectFail.gameObject.SetActive(false);
        _attempting.gameObject.SetActive(true);

        _delayComplete = false;
        _heartbeatComplete = false;
        _heartbeatSuccess = false;

        _buttonCancel.interactable = false;
        _buttonConfirm.interactable = false;

        // Out of game there is nothing to resume, so confirm just hides and reports success
        // without a heartbeat.
        if (_inGame) {
            StartCoroutine(Delay_CR());

            WebManager.instance.Heartbeat(Heartbeat_Success, Heartbeat_Failure);
        } else {
            Hide();

            if (_onSuccess != null) {
                _onSuccess();
            }
        }
    }

    IEnumerator Delay_CR() {
        // Minimum time the attempting panel stays up. Whichever of this delay and the heartbeat
        // finishes second resolves the attempt, e.g. a heartbeat answering after 1 s still waits
        // until 3 s.
        yield return new WaitForSeconds(3f);

        _delayComplete = true;

        if (_heartbeatComplete) {
            if (_heartbeatSuccess) {
                Connected();
            } else {
                Failed();
            }
        }
    }

    void Heartbeat_Success() {
        _heartbeatComplete = true;
        _heartbeatSuccess = true;

        if (_delayComplete) {
            Connected();
        }
    }

    void Heartbeat_Failure() {
        _heartbeatComplete = true;
        _heartbeatSuccess = false;

        if (_delayComplete) {
            Failed();
        }
    }

    void Failed() {
        _message.gameObject.SetActive(false);
        _reconnectFail.gameObject.SetActive(true);
        _attempting.gameObject.SetActive(false);

        // Re-enabled so the player can retry or give up from the failure panel.
        _buttonCancel.interactable = true;
        _buttonConfirm.interactable = true;
    }

    void Connected() {
        // Connected is only reached from the in-game path, so the turn timer is in use here.
        WebManager.instance.StartHeartbeat();

        var timer = Game.instance.turnTimer;

        timer.onStart -= HandleOnTimerStart;

        if (_wasGameActive) {
            timer.Start();
        }

        Hide();

        if (_onSuccess != null) {
            _onSuccess();
        }
    }
}
