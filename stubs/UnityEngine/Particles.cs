namespace UnityEngine
{
	// A particle system: nothing is emitted; it keeps its simulated time.
	public class ParticleSystem : Component
	{
		public float time { get; set; }

		public void Simulate(float t, bool withChildren, bool restart)
		{
			time = restart ? t : time + t;
		}
	}
}
