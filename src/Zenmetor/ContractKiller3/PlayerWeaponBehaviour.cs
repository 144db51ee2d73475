using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player unit's hands: the weapon being held.
	/// </summary>
	public class PlayerWeaponBehaviour : MonoBehaviour
	{
		public PlayerWeapon weapon;
	}
}
