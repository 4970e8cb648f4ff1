/*
 * Moves the player avatar along waypoint paths. SetDestination asks the gameplay view's
 * WaypointManager for a path. Update then steps the transform toward each waypoint at the
 * configured speed, records each waypoint it reaches in currentWaypoint and the session, and
 * clears the path and raises onArrive at the last one. Starting and stopping the turn timer
 * resumes and pauses walking, and a looping walk sound is unpaused or paused to match. OnEnable
 * picks the male or female avatar from the session's gender before Start sets facing and
 * visibility.
 */
using System;
using System.Collections.Generic;
using Filament.Audio;
using UnityEngine;
using Utils;

public class PlayerControl : MonoBehaviour {
#pragma warning disable 0649
    [SerializeField] private AvatarControl.Facing _startFacing;
    [SerializeField] private WaypointCreator _startWaypoint;

    [SerializeField] private AvatarControl _maleAvatarPrefab;
    [SerializeField] private AvatarControl _femaleAvatarPrefab;
#pragma warning restore 0649

    public Action onArrive;
    public Action onDestinationSet;
    public Action<Waypoint> onCurrentWaypointChanged;

    private Waypoint _currentWaypoint;

    /// <summary>
    /// The setter raises onCurrentWaypointChanged on every assignment, even when the waypoint is
    /// the same one.
    /// </summary>
    public Waypoint currentWaypoint {
        get { return _currentWaypoint; }
        private set {
            _currentWaypoint = value;

            if (onCurrentWaypointChanged != null) {
                onCurrentWaypointChanged(_currentWaypoint);
            }
        }
    }

    /// <summary>
    /// Null means the player is not walking. isMoving and isNearDestination depend on this.
    /// </summary>
    private List<Waypoint> _path;
    /// <summary>
    /// Index of the waypoint currently being walked toward.
    /// </summary>
    private int _pathIndex;
    private bool _isPaused;

    private AvatarControl _maleAvatar;
    private AvatarControl _femaleAvatar;

    private SoundInterface _walkSfx;
    private bool _isWalkSfxPlaying;

    public AvatarControl avatar { get; private set; }

    public bool isMoving {
        get { return _path != null; }
    }

    public bool isNearDestination {
        get {
            if (_path == null) {
                return false;
            }

            // Uses the straight-line distance to the final waypoint, not the remaining path
            // length. For example, a distance of 1.5 against a setting of 2 gives true.
            Vector2 point = _path[_path.Count - 1].position;
            if ((point - (Vector2)transform.position).magnitude > SettingsManager.instance.settings.generalSettings.queueMessageDistance) {
                return false;
            }

            return true;
        }
    }

    private void Awake() {
        _path = null;
        _pathIndex = 0;
        _isPaused = false;

        // Both avatars are mounted once, and only the one chosen in OnEnable is kept active.
        _maleAvatar = Util.Mount(_maleAvatarPrefab, transform);
        _femaleAvatar = Util.Mount(_femaleAvatarPrefab, transform);

        Game.instance.turnTimer.onStart += HandleTimerStart;
        Game.instance.turnTimer.onStop += HandleTimerStop;

        // The loop starts and is paused immediately, so Update can pause and unpause it through
        // _isWalkSfxPlaying without restarting it.
        _walkSfx = SoundManager.PlaySFXLoop("walk");
        _walkSfx.Pause();
        _isWalkSfxPlaying = false;
    }

    private void Start() {
        // Start runs after OnEnable, so avatar is already chosen here and the other avatar is
        // deactivated.
        _maleAvatar.SetFacing(_startFacing);
        _maleAvatar.gameObject.SetActive(_maleAvatar == avatar);

        _femaleAvatar.SetFacing(_startFacing);
        _femaleAvatar.gameObject.SetActive(_femaleAvatar == avatar);
    }

    private void OnEnable() {
        GameSession session = Game.instance.session;

        // Restore the avatar based on gender state
        if (session.gender == GenderType.Female) {
            avatar = _femaleAvatar;
        }
        else {
            avatar = _maleAvatar;
        }
        avatar.SetAvatar(session.avatar);
        avatar.gameObject.SetActive(true);
    }

    private void OnDisable() {
        avatar.gameObject.SetActive(false);
    }

    private void Update() {
        if (_path != null && !_isPaused) {
            if (!_isWalkSfxPlaying) {
                _isWalkSfxPlaying = true;
                _walkSfx.UnPause();
            }

            Vector2 p = _path[_pathIndex].position;
            // A waypoint counts as reached within 0.01 units. The frame that reaches it does not
            // move the transform.
            if (((p - (Vector2)transform.position)).magnitude < 0.01f) {
                // Reached the waypoint, update the path
                currentWaypoint = _path[_pathIndex];
                Game.instance.session.waypointID = currentWaypoint.id;

                if (_pathIndex == _path.Count - 1) {
                    // Reached the end of the path, stop and notify listeners
                    _path = null;
                    if (onArrive != null) {
                        onArrive();
                    }
                }
                else {
                    _pathIndex++;
                    UpdateFacing();
                }
            }
            else {
                // MoveTowards never overshoots, so the 0.01 check is eventually met. For example,
                // a speed of 3 at a deltaTime of 0.02 moves 0.06 units per frame.
                transform.position = Vector2.MoveTowards(
                    transform.position,
                    p,
                    SettingsManager.instance.settings.generalSettings.playerSpeed * Time.deltaTime
                );
            }

            // Stays Walking on the frame the path ends, and switches to Idle from the next frame.
            avatar.SetMovement(AvatarControl.Movement.Walking);
        }
        else {
            if (_isWalkSfxPlaying) {
                _isWalkSfxPlaying = false;
                _walkSfx.Pause();
            }

            avatar.SetMovement(AvatarControl.Movement.Idle);
        }
    }

    private void HandleTimerStart(Timer timer) {
        ResumePath();
    }

    private void HandleTimerStop(Timer timer) {
        PausePath();
    }

    private void UpdateFacing() {
        // Gives the direction's angle counter-clockwise from +x in degrees. For example, (1,1)
        // gives 45, which is BackRight, and (-1,-1) gives 225, which is FrontLeft.
        float angle = Quaternion.FromToRotation(Vector3.right, _path[_pathIndex].position - (Vector2)transform.position).eulerAngles.z;
        if (angle >= 0f && angle <= 90f) {
            avatar.SetFacing(AvatarControl.Facing.BackRight);
        }
        else if (angle > 180f && angle <= 270f) {
            avatar.SetFacing(AvatarControl.Facing.FrontLeft);
        }
        else if (angle > 90f && angle <= 180f) {
            avatar.SetFacing(AvatarControl.Facing.BackLeft);
        }
        else if (angle > 270f && angle <= 360f) {
            avatar.SetFacing(AvatarControl.Facing.FrontRight);
        }
    }

    /// <summary>
    /// Teleports without touching _path, so an active path continues from the new position.
    /// </summary>
    public void MoveTo(Waypoint waypoint) {
        currentWaypoint = waypoint;
        transform.position = currentWaypoint.position;
        Game.instance.session.waypointID = currentWaypoint.id;
    }

    public void MoveTo(WaypointCreator waypoint) {
        WaypointManager manager = ViewManager.instance.GetView<GameplayView>().waypointManager;
        // The runtime waypoint is looked up by the creator's GameObject name.
        currentWaypoint = manager.GetWaypointByName(waypoint.name);
        transform.position = currentWaypoint.position;
        Game.instance.session.waypointID = currentWaypoint.id;
    }

    public void ResumePath() {
        _isPaused = false;
    }

    public void PausePath() {
        _isPaused = true;
    }

    public void CancelPath() {
        _path = null;
    }

    public void SetDestination(Waypoint waypoint) {
        WaypointManager manager = ViewManager.instance.GetView<GameplayView>().waypointManager;

        // While walking, this compares a path from the last waypoint reached with a path from the
        // waypoint being approached, and keeps the shorter one. For example, lengths of 4 and 6
        // keep pathOnCurrent, and a tie keeps pathOnNext. The lengths leave out the player's
        // distance to each path's first waypoint.
        if (_path != null) {
            // Allow the player to redirect...
            var pathOnCurrent = manager.FindPath(currentWaypoint, waypoint);
            var pathOnNext = manager.FindPath(_path[_pathIndex], waypoint);

            // On failure the existing path and index stay unchanged and onDestinationSet is not
            // raised.
            if (pathOnCurrent == null || pathOnNext == null) {
                Debug.LogError("Unable to find path to waypoint " + waypoint.name + "!");
                return;
            }

            // Figure out which path will be shortest
            if (GetPathLength(pathOnCurrent) < GetPathLength(pathOnNext)) {
                _path = pathOnCurrent;
            }
            else {
                _path = pathOnNext;
            }
        }
        else {
            _path = manager.FindPath(currentWaypoint, waypoint);

            if (_path == null) {
                Debug.LogError("Unable to find path to waypoint " + waypoint.name + "!");
                return;
            }
        }

        // Walking restarts from the first waypoint of the chosen path, and the facing is updated
        // toward it.
        _pathIndex = 0;
        UpdateFacing();

        if (onDestinationSet != null) {
            onDestinationSet();
        }
    }

    /// <summary>
    /// Adds up the segment lengths. For example, (0,0), (3,0), (3,4) gives 3 + 4 = 7. An empty path
    /// or a single-point path gives 0.
    /// </summary>
    private float GetPathLength(List<Waypoint> path) {
        float len = 0;
        Waypoint last = null;

        foreach (var point in path) {
            if (last != null) {
                len += (last.position - point.position).magnitude;
            }
            last = point;
        }

        return len;
    }
}
