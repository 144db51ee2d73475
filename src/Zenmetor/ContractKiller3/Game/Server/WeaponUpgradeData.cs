/*
 * Serializable holder for one string Id; Create returns a new instance with that Id set.
 */
using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	[Serializable]
	public class WeaponUpgradeData
	{
		public string Id;

		public WeaponUpgradeData()
		{
		}

		public static WeaponUpgradeData Create(string id)
		{
			WeaponUpgradeData retVal = new WeaponUpgradeData();
			retVal.Id = id;
			return retVal;
		}
	}
}
