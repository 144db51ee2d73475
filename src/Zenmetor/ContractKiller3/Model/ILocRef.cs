namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record with a localisation id.
	/// </summary>
	public interface ILocRef
	{
		string lid { get; set; }
	}
}
