// Stands in for Filament.Audio's SoundChannel: the mixer channels whose volumes the game sets.
namespace Filament.Audio
{
	public enum SoundChannel
	{
		BG,
		SFX,
		VOICE
	}
}
