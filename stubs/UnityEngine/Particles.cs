// Part of the Unity engine stand-in: particle systems, which emit nothing and keep their simulated time.
namespace UnityEngine
{
	// A particle system: nothing is emitted; it keeps its simulated time.
	public class ParticleSystem : Component
	{
		public float time { get; set; }
		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
			time = 0f;
		}

		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
		}
	}
}
