namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record for one level of something.
	/// </summary>
	public interface ILevelRef
	{
		int level { get; set; }
	}
}
