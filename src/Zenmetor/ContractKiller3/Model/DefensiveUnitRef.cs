namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A unit that defends a mission: an enemy, a specialist bot or a turret.
	/// </summary>
	public class DefensiveUnitRef : EntityRef
	{
	}
}
