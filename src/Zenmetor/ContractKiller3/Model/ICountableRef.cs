namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A marker: the item is held as a count.
	/// </summary>
	public interface ICountableRef
	{
	}
}
