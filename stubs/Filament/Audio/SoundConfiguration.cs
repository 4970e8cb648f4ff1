// Stands in for Filament.Audio's sound configuration (SoundManager.configuration): where the clips are loaded from.
namespace Filament.Audio
{
	public class SoundConfiguration
	{
		// The Resources folder the clips are loaded from, e.g. "Sounds/".
		public string directory = string.Empty;
	}
}
