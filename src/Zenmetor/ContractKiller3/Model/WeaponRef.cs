namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Base of the weapon records.
	/// </summary>
	public class WeaponRef : EntityRef
	{
		public long power;
	}
}
