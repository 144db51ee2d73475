namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// When a store item is shown; the data names it.
	/// </summary>
	public enum StoreItemVisibilityType
	{
		ALWAYS,
	}
}
