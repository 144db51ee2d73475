using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A record whose content comes in the asset packs named.
	/// </summary>
	public interface IMultiplePacksRef
	{
		List<InternedString> pack_id { get; set; }
	}
}
