namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// An entry of the free advertising list.
	/// </summary>
	public class FreeAdvertiseRef : EntityRef
	{
	}
}
