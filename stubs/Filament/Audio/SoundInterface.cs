// Stands in for Filament.Audio's SoundInterface: the game's handle on one playing sound.
using System;
using UnityEngine;

namespace Filament.Audio
{
	public struct SoundInterface
	{
		private readonly Sound _sound;

		// The sound's source; the game keeps and restores the music's timeSamples.
		public readonly AudioSource _audioSource;

		internal SoundInterface(Sound sound)
		{
			_sound = sound;
			_audioSource = sound.audioSource;
		}

		#region Properties

		public string name
		{
			get { return _sound != null ? _sound.name : null; }
		}

		// A volume used instead of the channel's; below 0 when there is none.
		public float volumeOverride
		{
			get { return _sound != null ? _sound.volumeOverride : -1f; }
			set
			{
				if (_sound != null)
					_sound.volumeOverride = value;
			}
		}

		// Stand-in only: the sound's channel.
		public SoundChannel channel
		{
			get { return _sound != null ? _sound.channel : SoundChannel.SFX; }
		}

		// Stand-in only: true for a sound that plays until stopped.
		public bool loop
		{
			get { return _sound != null && _sound.loop; }
		}

		// Stand-in only: playing and not paused.
		public bool isPlaying
		{
			get { return _sound != null && _sound.isPlaying && !_sound.isPaused; }
		}

		// Stand-in only: started, paused and not stopped.
		public bool isPaused
		{
			get { return _sound != null && _sound.isPlaying && _sound.isPaused; }
		}

		// Stand-in only: what the device would play it at: the override or the channel's volume, times its fade.
		public float volume
		{
			get
			{
				if (_sound == null)
					return 0f;
				float baseVolume = _sound.volumeOverride >= 0f ? _sound.volumeOverride : SoundManager.GetVolume(_sound.channel);
				return _sound.isPlaying ? baseVolume * _sound.fade : 0f;
			}
		}

		#endregion

		#region Control

		// Fades take no time here: the sound is at full volume (and playing) at once.
		public SoundInterface FadeIn(float duration)
		{
			if (_sound != null)
			{
				_sound.fade = 1f;
				_sound.isPaused = false;
			}
			return this;
		}

		// Fades take no time here: the sound stops at once.
		public void FadeOutStop(float duration)
		{
			if (_sound != null)
				_sound.fade = 0f;
			Stop();
		}

		public void Stop()
		{
			if (_sound != null)
				SoundManager.Stop(_sound);
		}

		public void Pause()
		{
			if (_sound != null)
				_sound.isPaused = true;
		}

		public void UnPause()
		{
			if (_sound != null)
				_sound.isPaused = false;
		}

		// Runs when a one-shot sound ends by itself (the frame after it started playing).
		public void AddOnCompletedAction(Action action)
		{
			if (_sound != null)
				_sound.completedActions.Add(action);
		}

		#endregion
	}
}
