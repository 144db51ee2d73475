namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A marker: the item may be added to the inventory whatever it already holds.
	/// </summary>
	public interface IAlwaysAddableRef
	{
	}
}
