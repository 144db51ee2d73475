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

		/// <summary>
		/// The challenges a player may start a day; the hours after UTC midnight at which the
		/// challenge day turns; the most members a clan holds.
		/// </summary>
		public readonly int challengePerDay;
		public readonly int challengeRefreshHoursOffset;
		public readonly int ClanMembersCountMax;

		public RulesConsts(IReference reference)
		{
			endlessFastForward = reference.GetCommonValue("endless_fast_forward", false);
			heavyMMMultiplayer = reference.GetCommonValue("heavy_mm_multiplayer", 1f);
			energyMMMultiplayer = reference.GetCommonValue("energy_mm_multiplayer", 1f);
			trapIconPrefab = reference.GetCommonValue<string>("trap_icon_prefab", null);
			prizedRateMeValue = reference.GetCommonValue("prized_rate_me_value", 0L);
			challengePerDay = reference.GetCommonValue("challenge_per_day", 0);
			challengeRefreshHoursOffset = reference.GetCommonValue("challenge_refresh_hours_offset", 0);
			ClanMembersCountMax = reference.GetCommonValue("clan_members_count_max", 0);
		}
	}
}
