using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A unit in a mission: an enemy or a turret.
	/// </summary>
	public class Unit : MonoBehaviour
	{
		public Zenmetor.Destructible.Destructible destructible;
	}
}
