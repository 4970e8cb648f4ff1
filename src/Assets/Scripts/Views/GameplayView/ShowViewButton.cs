using UnityEngine;
using UnityEngine.UI;

public class ShowViewButton : MonoBehaviour {
    public enum Mode {
        Show,
        Hide
    }

#pragma warning disable 0649
    [SerializeField] private Button _button;
    /// <summary>
    /// The view to perform the mode action on
    /// </summary>
    [SerializeField] private BaseView _view;
    [SerializeField] private bool _pauseGame;
    [SerializeField] private Mode _mode;
#pragma warning restore 0649

    // Shared, so a Hide-mode button knows whether the game was paused before its Show-mode button paused it.
    private static bool _wasPaused;

    private void Reset() {
        if (_button == null) {
            _button = GetComponent<Button>();
        }
    }

    private void Awake() {
        _button.onClick.AddListener(HandleButtonClick);
    }

    private void HandleButtonClick() {
        if (_mode == Mode.Show) {
            if (_pauseGame) {
                // Records whether the timer was already stopped, so the matching Hide leaves it
                // stopped.
                _wasPaused = !Game.instance.turnTimer.active;
                Game.instance.turnTimer.Stop();
            }

            _view.Show();
        }
        else {
            // A Hide button without _pauseGame never restarts the timer.
            if (_pauseGame && !_wasPaused) {
                Game.instance.turnTimer.Start();
            }

            _view.Hide();
        }
    }
}
