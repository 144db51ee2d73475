using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The scope's firing display: how the weapon fires, its rate and its delay before firing,
	/// whether it is firing, and the shots seen through the zoomed scope.
	/// </summary>
	public class ShootingScopeBehaviour : MonoBehaviour
	{
		public FireType fireType { get; private set; }
		public float fireRate { get; private set; }
		public float startDelay { get; private set; }
		public bool shooting { get; private set; }
		public int zoomedShots { get; private set; }

		public void Init(FireType type, float rate, float delay)
		{
			fireType = type;
			fireRate = rate;
			startDelay = delay;
		}

		public void ShotOccured(bool zoom)
		{
			if (zoom)
				zoomedShots++;
		}

		public void SetShooting(bool isShooting, bool zoom)
		{
			shooting = isShooting && zoom;
		}
	}
}
