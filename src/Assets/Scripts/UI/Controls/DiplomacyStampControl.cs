/*
 * Lets the player choose, once per enable, between delegating a diplomacy task to the Secretary of
 * State or handling it in person. Each button starts a coroutine that fires its stamp trigger on
 * the animator, plays "diplo_stamp" partway through and invokes the matching callback after one
 * second in total. _hasClicked blocks a second click on either button until OnEnable resets it.
 */
using Filament.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DiplomacyStampControl : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private Button _secretaryOfState;

    [SerializeField]
    private Button _president;

    public Action onSecretaryOfStateClick;
    public Action onPresidentClick;

    /// <summary>
    /// Shared by both buttons, so the first click locks out the other choice as well.
    /// </summary>
    private bool _hasClicked;

    private void Awake()
    {
        _president.onClick.AddListener(HandlePresidentClick);
        _secretaryOfState.onClick.AddListener(HandleSecretaryOfStateClick);
    }

    private void OnEnable()
    {
        _hasClicked = false;
    }

    private void HandleSecretaryOfStateClick()
    {
        if (_hasClicked)
        {
            return;
        }

        _hasClicked = true;
        StartCoroutine(HandleSecretaryOfStateClick_CR());
    }

    private IEnumerator HandleSecretaryOfStateClick_CR()
    {
        _animator.SetTrigger("Stamp/Delegate");
        // Delegate stamp: sound at 0.5 s, callback at 1.0 s.
        yield return new WaitForSeconds(0.5f);
        Game.instance.PlaySFX("diplo_stamp");
        yield return new WaitForSeconds(0.5f);

        if (onSecretaryOfStateClick != null)
        {
            onSecretaryOfStateClick();
        }
    }

    private void HandlePresidentClick()
    {
        if (_hasClicked)
        {
            return;
        }

        _hasClicked = true;
        StartCoroutine(HandlePresidentClick_CR());
    }

    private IEnumerator HandlePresidentClick_CR()
    {
        _animator.SetTrigger("Stamp/InPerson");
        // In-person stamp: sound comes earlier at 0.25 s, and the callback still follows at 1.0 s
        // in total.
        yield return new WaitForSeconds(0.25f);
        Game.instance.PlaySFX("diplo_stamp");
        yield return new WaitForSeconds(0.75f);

        if (onPresidentClick != null)
        {
            onPresidentClick();
        }
    }
}
