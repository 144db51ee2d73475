using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record whose content comes in one asset pack.
	/// </summary>
	public interface IPackRef
	{
		InternedString pack_id { get; set; }
	}
}
