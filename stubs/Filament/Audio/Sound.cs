// Stands in for one of Filament.Audio's playing voices: the state behind a SoundInterface (no audio device here).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Filament.Audio
{
	internal class Sound
	{
		public readonly string name;
		public readonly SoundChannel channel;
		public readonly bool loop;
		public readonly AudioSource audioSource;
		public readonly List<Action> completedActions = new List<Action>();
		public bool isPlaying;
		public bool isPaused;
		public float volumeOverride = -1f;
		public float fade = 1f;
		public int startFrame;

		public Sound(string name, SoundChannel channel, bool loop, AudioSource audioSource)
		{
			this.name = name;
			this.channel = channel;
			this.loop = loop;
			this.audioSource = audioSource;
		}
	}
}
