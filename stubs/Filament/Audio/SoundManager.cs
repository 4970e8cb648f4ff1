// Stands in for Filament.Audio's SoundManager: a plain audio device that keeps channel volumes and which sounds play,
// and prints each sound it starts and each channel volume change (once a frame a channel).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Filament.Audio
{
	public static class SoundManager
	{
		// Samples per second a playing source advances by.
		private const int FREQUENCY = 44100;

		private static readonly Dictionary<SoundChannel, float> _volumes = new Dictionary<SoundChannel, float>();
		// The volume last printed for each channel, rounded to two places.
		private static readonly Dictionary<SoundChannel, float> _printed = new Dictionary<SoundChannel, float>();
		private static readonly List<Sound> _sounds = new List<Sound>();
		private static readonly List<SoundInterface> _played = new List<SoundInterface>();
		private static readonly List<string> _loaded = new List<string>();

		public static SoundConfiguration configuration { get; private set; }

		static SoundManager()
		{
			configuration = new SoundConfiguration();
			Engine.onFrame += HandleFrame;
			Engine.onReset += HandleReset;
		}

		#region Stand-in state

		// Stand-in only: the sounds started and not yet ended or stopped (paused ones included), oldest first.
		public static ReadOnlyCollection<SoundInterface> playing
		{
			get { return _sounds.ConvertAll(sound => new SoundInterface(sound)).AsReadOnly(); }
		}

		// Stand-in only: every sound started since the last reset, oldest first.
		public static ReadOnlyCollection<SoundInterface> played
		{
			get { return _played.AsReadOnly(); }
		}

		// Stand-in only: the clip paths preloaded (directory + name).
		public static ReadOnlyCollection<string> loaded
		{
			get { return _loaded.AsReadOnly(); }
		}

		#endregion

		#region Volumes

		public static float GetVolume(SoundChannel channel)
		{
			float volume;
			return _volumes.TryGetValue(channel, out volume) ? volume : 1f;
		}

		public static void SetVolume(SoundChannel channel, float volume)
		{
			_volumes[channel] = Math.Clamp(volume, 0f, 1f);
		}

		#endregion

		#region Playing

		public static void PreLoadAsync(string name)
		{
			string path = configuration.directory + name;
			if (!_loaded.Contains(path))
				_loaded.Add(path);
		}

		// Music: loops on the BG channel until stopped.
		public static SoundInterface PlayBG(string name)
		{
			return Play(name, SoundChannel.BG, true);
		}

		// A one-shot effect: ends on the next frame and then runs its completed actions.
		public static SoundInterface PlaySFX(string name)
		{
			return Play(name, SoundChannel.SFX, false);
		}

		// A looping effect: plays until stopped.
		public static SoundInterface PlaySFXLoop(string name)
		{
			return Play(name, SoundChannel.SFX, true);
		}

		private static SoundInterface Play(string name, SoundChannel channel, bool loop)
		{
			PreLoadAsync(name);
			Sound sound = new Sound(name, channel, loop, new AudioSource());
			sound.isPlaying = true;
			sound.startFrame = Time.frameCount;
			_sounds.Add(sound);
			SoundInterface result = new SoundInterface(sound);
			_played.Add(result);
			System.Console.WriteLine("[SoundManager] play " + channel + " \"" + name + "\"" + (loop ? " loop" : ""));
			return result;
		}

		internal static void Stop(Sound sound)
		{
			sound.isPlaying = false;
			sound.isPaused = false;
			_sounds.Remove(sound);
		}

		#endregion

		#region Handlers

		private static void HandleFrame()
		{
			foreach (KeyValuePair<SoundChannel, float> pair in _volumes)
			{
				float volume = (float)Math.Round(pair.Value, 2);
				if (volume == (_printed.ContainsKey(pair.Key) ? _printed[pair.Key] : 1f))
					continue;
				_printed[pair.Key] = volume;
				System.Console.WriteLine("[SoundManager] volume " + pair.Key + " " + volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
			}
			foreach (Sound sound in _sounds.ToArray())
			{
				if (!sound.isPlaying || sound.isPaused)
					continue;
				sound.audioSource.timeSamples += (int)(FREQUENCY * Time.deltaTime);
				if (!sound.loop && sound.startFrame < Time.frameCount)
				{
					Stop(sound);
					foreach (Action action in sound.completedActions.ToArray())
						action();
				}
			}
		}

		private static void HandleReset()
		{
			_volumes.Clear();
			_printed.Clear();
			_sounds.Clear();
			_played.Clear();
			_loaded.Clear();
			configuration = new SoundConfiguration();
		}

		#endregion
	}
}
