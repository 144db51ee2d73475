namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A marker: the item is fused from parts.
	/// </summary>
	public interface IFusedItemRef
	{
	}
}
