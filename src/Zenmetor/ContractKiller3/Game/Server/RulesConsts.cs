using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The rules' constants, read from the catalogue's common values.
	/// </summary>
	public class RulesConsts
	{
		/// <summary>
		/// The prefab of a trap's store icon; null when the catalogue sets none.
		/// </summary>
		public readonly string trapIconPrefab;

		public RulesConsts(IReference reference)
		{
			trapIconPrefab = reference.GetCommonValue<string>("trap_icon_prefab", null);
		}
	}
}
