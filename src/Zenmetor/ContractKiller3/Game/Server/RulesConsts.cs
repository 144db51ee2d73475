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

		/// <summary>
		/// The hard currency given once for rating the game; none when zero.
		/// </summary>
		public readonly long prizedRateMeValue;

		/// <summary>
		/// The weight of heavy and of energy weapons against assault and sniper weapons in PvP
		/// matchmaking.
		/// </summary>
		public readonly float heavyMMMultiplayer;
		public readonly float energyMMMultiplayer;

		/// <summary>
		/// Whether the endless mode runs fast-forward.
		/// </summary>
		public readonly bool endlessFastForward;

		public RulesConsts(IReference reference)
		{
			endlessFastForward = reference.GetCommonValue("endless_fast_forward", false);
			heavyMMMultiplayer = reference.GetCommonValue("heavy_mm_multiplayer", 1f);
			energyMMMultiplayer = reference.GetCommonValue("energy_mm_multiplayer", 1f);
			trapIconPrefab = reference.GetCommonValue<string>("trap_icon_prefab", null);
			prizedRateMeValue = reference.GetCommonValue("prized_rate_me_value", 0L);
		}
	}
}
