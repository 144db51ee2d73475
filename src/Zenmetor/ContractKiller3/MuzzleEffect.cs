using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon's muzzle flash: its particle systems, played at the muzzle facing the shot.
	/// </summary>
	public class MuzzleEffect : MonoBehaviour
	{
		public void SetLayer(int layer)
		{
			foreach (var t in GetComponentsInChildren<Transform>(true))
				t.gameObject.layer = layer;
		}

		public void Play(Vector3 position, Vector3 direction, float scale)
		{
			transform.position = position;
			transform.rotation = Quaternion.LookRotation(direction);
			transform.localScale = scale * Vector3.one;
			foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
				particles.Play();
		}
	}
}
