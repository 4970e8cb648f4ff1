// Stands in for Unity's UnityEngine.ParticleSystem: plays, with no particles to draw.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool _isPlaying;

		public bool isPlaying { get { return _isPlaying; } }

		public void Play()
		{
			_isPlaying = true;
		}
	}
}
