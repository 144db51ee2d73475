namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A VIP event; its id names its timer.
	/// </summary>
	public class VIPEventRef : EntityRef
	{
	}
}
