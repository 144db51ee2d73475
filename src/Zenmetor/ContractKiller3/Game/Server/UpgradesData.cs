using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// An item's upgrades: the id of the upgrade it has for each parameter.
	/// </summary>
	public class UpgradesData : Dictionary<UpgradeType, string>
	{
	}
}
