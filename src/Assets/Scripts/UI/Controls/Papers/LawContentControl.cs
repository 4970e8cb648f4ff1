/*
 * Renders a bill: its title, a revised marker, an agenda-support marker and one row per policy
 * slot. SetContent combines the static bill content with the session's BillTaskState.
 * _showVetoedContent decides whether a revised bill shows its vetoed policies struck through or
 * hides them. OnEnable reapplies the agenda-support animator flag, but only after an earlier
 * SetContent and once the animator is initialized.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class LawContentControl : MonoBehaviour
{
    [Serializable]
    public class PolicyContainer
    {
        public Transform container;
        public Text content;
        public Transform strikethrough;
    }

    [SerializeField]
    private Animator _agendaSupportAnimator;

    [SerializeField]
    private Text _title;
    
    [SerializeField]
    private Transform _revised;

    [SerializeField]
    private Transform _agendaSupport;

    [SerializeField]
    private PolicyContainer[] _policies;

    [SerializeField]
    private bool _showVetoedContent;

    private BillTaskContent _content;

    private void OnEnable()
    {
        if (_content != null)
        {
            if (_agendaSupportAnimator.isInitialized)
            {
                _agendaSupportAnimator.SetBool("AgendaSupportOn", _content.issue == Game.instance.session.issue);
            }
        }
    }

    /// <summary>
    /// Reads whether the row's strikethrough is active, so the answer reflects the last SetContent;
    /// index must lie within the slot array.
    /// </summary>
    public bool WasPolicyVetoed(int index)
    {
        return _policies[index].strikethrough.gameObject.activeSelf;
    }

    public void SetContent(BillTaskContent content)
    {
        _content = content;

        var session = Game.instance.session;
        var state = session.GetTask(content.id) as BillTaskState;

        _title.text = content.title;
        // The revised marker needs both a revised bill and an instance set to show vetoed content.
        _revised.gameObject.SetActive(state.isRevised && _showVetoedContent);
        _agendaSupport.gameObject.SetActive(content.issue == session.issue);

        // Slots beyond the bill's policy count are hidden, and policies beyond the slot count are
        // not shown.
        for (int i = 0; i < _policies.Length; ++i)
        {
            // display the valid policies
            if (i < content.policies.Count)
            {
                var policyControl = _policies[i];
                var policyContent = content.policies[i];
                // Session policy state is matched by id, not by position in the list.
                var policyState = state.policies.FirstOrDefault(x => x.id == policyContent.id);

                // Revised: a vetoed policy shows struck through only with _showVetoedContent,
                // otherwise it is hidden; non-vetoed ones always show. Unrevised: every policy
                // shows, with the strikethrough following isVetoed.
                if (state.isRevised)
                {
                    // display vetoed content
                    if (_showVetoedContent && policyState.isVetoed)
                    {
                        SetPolicyContent(policyControl, policyContent.content, policyState.isVetoed);
                        _policies[i].container.gameObject.SetActive(true);
                    }
                    else if (!policyState.isVetoed)
                    {
                        SetPolicyContent(policyControl, policyContent.content, policyState.isVetoed);
                        _policies[i].container.gameObject.SetActive(true);
                    }
                    else
                    {
                        _policies[i].container.gameObject.SetActive(false);
                    }
                }
                else
                {
                    SetPolicyContent(policyControl, policyContent.content, policyState.isVetoed);
                    _policies[i].container.gameObject.SetActive(true);
                }
            }
            else
            {
                // hide unused policies
                _policies[i].container.gameObject.SetActive(false);
            }
        }
    }

    private void SetPolicyContent(PolicyContainer container, string content, bool isVetoed)
    {
        container.content.text = content;
        container.strikethrough.gameObject.SetActive(isVetoed);
    }
}
