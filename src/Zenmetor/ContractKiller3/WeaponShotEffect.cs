using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The effect a shot leaves (a tracer): its particle systems, played from the muzzle along the
	/// shot.
	/// </summary>
	public class WeaponShotEffect : MonoBehaviour
	{
		public void Play(Vector3 position, Vector3 direction)
		{
			transform.position = position;
			transform.rotation = Quaternion.LookRotation(direction);
			foreach (var particles in GetComponentsInChildren<ParticleSystem>(true))
				particles.Play();
		}
	}
}
