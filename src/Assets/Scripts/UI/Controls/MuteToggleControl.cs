/*
 * Two buttons show and flip the session's mute flag, one visible at a time. The flag is applied by
 * zeroing or restoring the BG, SFX and VOICE volumes. Mute changes made elsewhere arrive through
 * the session's onMute event and update the same way, and OnEnable resyncs from the current flag.
 */
using Filament.Audio;
using UnityEngine;
using UnityEngine.UI;

public class MuteToggleControl : MonoBehaviour
{
    [SerializeField]
    private Button _on;

    [SerializeField]
    private Button _off;

    private bool _ignoreEvent;

    private void Awake()
    {
        Game.instance.session.onMute += HandleOnMute;
        _on.onClick.AddListener(HandleOnValueChanged);
        _off.onClick.AddListener(HandleOnValueChanged);
        _ignoreEvent = false;
    }

    private void OnDestroy()
    {
        // Unsubscribes so a destroyed control receives no further mute events.
        Game.instance.session.onMute -= HandleOnMute;
    }

    private void OnEnable()
    {
        UpdateButton(Game.instance.session.muted);
    }

    private void HandleOnValueChanged()
    {
        var session = Game.instance.session;

        // In case setting muted raises onMute, _ignoreEvent makes HandleOnMute skip it, so
        // UpdateButton runs once, below.
        _ignoreEvent = true;
        session.muted = !session.muted;
        _ignoreEvent = false;
        
        UpdateButton(session.muted);
    }

    private void UpdateButton(bool value)
    {
        // Muted: all three channels go to 0 and the off button shows. Unmuted: music returns to
        // targetMusicVolume, SFX and voice to 1.
        if (value)
        {
            SoundManager.SetVolume(SoundChannel.BG, 0.0f);
            SoundManager.SetVolume(SoundChannel.SFX, 0.0f);
            SoundManager.SetVolume(SoundChannel.VOICE, 0.0f);

            _on.gameObject.SetActive(false);
            _off.gameObject.SetActive(true);
        }
        else
        {
            SoundManager.SetVolume(SoundChannel.BG, Game.instance.targetMusicVolume);
            SoundManager.SetVolume(SoundChannel.SFX, 1.0f);
            SoundManager.SetVolume(SoundChannel.VOICE, 1.0f);

            _on.gameObject.SetActive(true);
            _off.gameObject.SetActive(false);
        }
    }

    private void HandleOnMute(bool value)
    {
        if (_ignoreEvent)
        {
            return;
        }

        UpdateButton(value);
    }
}
