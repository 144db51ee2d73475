namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An upgrade of a player weapon's parameter.
	/// </summary>
	public class WeaponUpgradeRef : UpgradeRef
	{
	}
}
