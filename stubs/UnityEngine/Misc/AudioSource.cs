// Stands in for Unity's UnityEngine.AudioSource: the playback position Filament's SoundInterface keeps.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		public int timeSamples;
	}
}
