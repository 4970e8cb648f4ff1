/*
 * Drives the bill-to-law panel, where each VoteContainer pairs a thumbs-up and a thumbs-down
 * toggle with an animator that shows feedback for one policy. SetContent loads the paper, hides
 * the toggles of policies the session already marks as vetoed, and turns every toggle off. Toggle
 * changes are forwarded to onThumbsUp and onThumbsDown, and callers then read areAnyPolicyVetoed,
 * areAllPoliciesApproved or IsPolicyVetoed. ChangeToLaw and ShowFeedback set animator parameters
 * and store one callback each, which a StateListener handler runs once and then unsubscribes.
 */
using System;
using Filament.Util;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LawProposalControl : MonoBehaviour {
    /// <summary>
    /// One row per policy slot, indexed in parallel with content.policies and the session's
    /// state.policies.
    /// </summary>
    [Serializable]
    public class VoteContainer {
        public Toggle thumbsUp;
        public Toggle thumbsDown;
        public Image thumbUpImage;
        public Image thumbDownImage;
        public Animator feedback;
    }

    public enum FeedbackType {
        None,
        GoodSign,
        GoodVeto,
        BadSign,
        BadVeto
    }

#pragma warning disable 0649
    [SerializeField] private LawContentControl _lawPaperControl;
    [SerializeField] private Animator _animator;

    [SerializeField] private VoteContainer[] _votes;
#pragma warning restore 0649

    public Action onThumbsUp;
    public Action onThumbsDown;

    private Action _changeToLawCompleteCallback;
    private Action _feedbackCallback;

    /// <summary>
    /// Toggles that are inactive in the hierarchy are ignored, such as those SetContent hid for
    /// policies already vetoed.
    /// </summary>
    public bool areAnyPolicyVetoed {
        get {
            foreach (VoteContainer vote in _votes) {
                if (
                    vote.thumbsDown.gameObject.activeInHierarchy
                    && vote.thumbsDown.isOn
                ) {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Returns true when every thumbs-up toggle is inactive or when _votes is empty.
    /// </summary>
    public bool areAllPoliciesApproved {
        get {
            foreach (VoteContainer vote in _votes) {
                if (
                    vote.thumbsUp.gameObject.activeInHierarchy
                    && !vote.thumbsUp.isOn
                ) {
                    return false;
                }
            }

            return true;
        }
    }

    private void Awake() {
        foreach (VoteContainer vote in _votes) {
            // Unity raises onValueChanged whenever isOn changes, whether it is switched on or off,
            // and also when code sets it.
            vote.thumbsDown.onValueChanged.AddListener(HandleOnThumbsDown);
            vote.thumbsUp.onValueChanged.AddListener(HandleOnThumbsUp);
        }
    }

    /// <summary>
    /// The new value is dropped, so subscribers must read the toggles through the properties above.
    /// </summary>
    private void HandleOnThumbsUp(bool value) {
        if (onThumbsUp != null) {
            onThumbsUp();
        }
    }

    private void HandleOnThumbsDown(bool value) {
        if (onThumbsDown != null) {
            onThumbsDown();
        }
    }

    public void SetContent(BillTaskContent content) {
        _lawPaperControl.SetContent(content);

        GameSession session = Game.instance.session;
        BillTaskState state = session.GetTask(content.id) as BillTaskState;
        // state.policies needs at least as many entries as content.policies, or this throws. Rows
        // beyond the policy count keep their previous active state but are still switched off.
        for (int i = 0; i < _votes.Length; i++) {
            if (i < content.policies.Count) {
                _votes[i].thumbsDown.gameObject.SetActive(!state.policies[i].isVetoed);
                _votes[i].thumbsUp.gameObject.SetActive(!state.policies[i].isVetoed);
            }

            // Resetting a toggle that was on raises its onValueChanged, so onThumbsUp or
            // onThumbsDown can fire during SetContent.
            _votes[i].thumbsDown.isOn = false;
            _votes[i].thumbsUp.isOn = false;
        }
    }

    public void DisableThumbs() {
        foreach (VoteContainer vote in _votes) {
            vote.thumbsDown.interactable = false;
            vote.thumbsUp.interactable = false;
            // Both images take the thumbs-up image's colour with the alpha replaced, here 0.5 for
            // half opacity.
            Color c = vote.thumbUpImage.color;
            c.a = 0.5f;
            vote.thumbDownImage.color = vote.thumbUpImage.color = c;
        }
    }

    public void EnableThumbs() {
        foreach (VoteContainer vote in _votes) {
            vote.thumbsDown.interactable = true;
            vote.thumbsUp.interactable = true;
            Color c = vote.thumbUpImage.color;
            c.a = 1;
            vote.thumbDownImage.color = vote.thumbUpImage.color = c;
        }
    }

    /// <summary>
    /// Reads isOn even when the toggle is hidden. An index outside _votes throws.
    /// </summary>
    public bool IsPolicyVetoed(int index) {
        return _votes[index].thumbsDown.isOn;
    }

    /// <summary>
    /// Each call overwrites the stored callback.
    /// </summary>
    public void ChangeToLaw(Action onComplete = null) {
        _changeToLawCompleteCallback = onComplete;
        StateListener listener = StateListener.Find(_animator, "Change");
        listener.onStateEnd += ChangeToLaw_Complete;

        _animator.SetTrigger("Change");

        Game.instance.PlaySFX("bill_to_law");
    }

    private void ChangeToLaw_Complete(StateListener listener) {
        // Unsubscribes before running the callback, so one state end triggers the callback once.
        listener.onStateEnd -= ChangeToLaw_Complete;

        if (_changeToLawCompleteCallback != null) {
            _changeToLawCompleteCallback();
        }
    }

    public void ShowFeedback(int index, FeedbackType feedback, Action callback = null) {
        if (index >= _votes.Length) {
            Debug.LogError(index + " feedback not supported!");
            return;
        }

        _feedbackCallback = callback;

        // Only the first PlayLawSound behaviour on the row's animator is used. GoodSign and
        // GoodVeto get the success sound, and every other type gets the two-tone sound.
        PlayLawSound[] soundBehaviours = _votes[index].feedback.GetBehaviours<PlayLawSound>();
        if (feedback == FeedbackType.GoodSign || feedback == FeedbackType.GoodVeto) {
            soundBehaviours[0].soundName = "success_light_18";
        }
        else {
            soundBehaviours[0].soundName = "two_tone_23d";
        }

        StateListener listener = StateListener.Find(_votes[index].feedback, "On");
        listener.onStateEnter += HandleFeedbackOn;

        // The enum value is sent as an integer: None 0, GoodSign 1, GoodVeto 2, BadSign 3, BadVeto
        // 4.
        _votes[index].feedback.SetInteger("Type", (int)feedback);
        _votes[index].feedback.SetBool("On", true);
    }

    /// <summary>
    /// Runs when the "On" state is entered, not when it ends.
    /// </summary>
    private void HandleFeedbackOn(StateListener listener) {
        listener.onStateEnter -= HandleFeedbackOn;

        if (_feedbackCallback != null) {
            _feedbackCallback();
        }
    }

    /// <summary>
    /// Clears "On" on every row, not only on the row that was shown.
    /// </summary>
    public void HideFeedback() {
        foreach (VoteContainer v in _votes) {
            v.feedback.SetBool("On", false);
        }
    }
}
