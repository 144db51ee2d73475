using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Fades the weapon model.
	/// </summary>
	public class PlayerWeaponTransparencyController : MonoBehaviour
	{
		public void Init()
		{
		}
	}
}
