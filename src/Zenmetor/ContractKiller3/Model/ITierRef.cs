namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record for one tier of something.
	/// </summary>
	public interface ITierRef
	{
		float tier { get; set; }
	}
}
