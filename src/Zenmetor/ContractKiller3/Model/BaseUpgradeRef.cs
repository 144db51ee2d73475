namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An upgrade of the player's base; parameter_value is the value it gives the parameter
	/// (for base_parameter_tier, the tier above the first).
	/// </summary>
	public class BaseUpgradeRef : UpgradeRef
	{
		public float parameter_value;
	}
}
