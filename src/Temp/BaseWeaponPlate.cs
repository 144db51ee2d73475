using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The icon of a weapon type (minimal: G2 owns it).
	/// </summary>
	public class BaseWeaponPlate : MonoBehaviour
	{
		public WeaponType type { get; private set; }

		public void Init(WeaponType weaponType)
		{
			type = weaponType;
		}
	}
}
