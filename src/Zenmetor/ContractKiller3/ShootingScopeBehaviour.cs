using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The scope's firing display: how the weapon fires, its delay before firing and whether it is
	/// firing.
	/// </summary>
	public class ShootingScopeBehaviour : MonoBehaviour
	{
		public FireType fireType { get; private set; }
		public float startDelay { get; private set; }
		public bool shooting { get; private set; }

		public void Init(FireType type, float rate, float delay)
		{
			fireType = type;
			startDelay = delay;
		}

		public void ShotOccured(bool zoom)
		{
		}

		public void SetShooting(bool isShooting, bool zoom)
		{
			shooting = isShooting && zoom;
		}
	}
}
