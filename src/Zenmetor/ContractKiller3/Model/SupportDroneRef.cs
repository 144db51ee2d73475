namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A support drone; its level, and with it its power, comes from its experience through the
	/// SupportDroneLevelRef records.
	/// </summary>
	public class SupportDroneRef : EntityRef
	{
	}
}
