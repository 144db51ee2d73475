using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A content pack of the catalogue's index: the scenes it holds and the packs it needs loaded
	/// first (none when base_pack_ids is missing).
	/// </summary>
	public class PackRef : EntityRef
	{
		public List<InternedString> scene_ids;
		public List<InternedString> base_pack_ids;
	}
}
