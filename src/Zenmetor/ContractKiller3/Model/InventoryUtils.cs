using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Lookups between the player's inventory data and the catalogue.
	/// </summary>
	public static class InventoryUtils
	{
		/// <summary>
		/// The upgrade records that the data names; none for no data.
		/// </summary>
		public static List<T> GetUpgradesRef<T>(IReference reference, UpgradesData upgrades) where T : UpgradeRef
		{
			var result = new List<T>();
			if (upgrades != null)
			{
				foreach (var upgradeId in upgrades.Values)
					result.Add(reference.Get<T>(upgradeId));
			}
			return result;
		}
	}
}
