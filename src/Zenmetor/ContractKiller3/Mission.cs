using System.Collections.Generic;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A mission as it is played: its record and, in PvP, the opponent's data.
	/// </summary>
	public class Mission
	{
		public MissionRef Ref;
		public PVPBossData pvpBossData;

		/// <summary>
		/// The kinds of play that are not a plain mission, set as the mission is started.
		/// </summary>
		public bool IsEndless;
		public bool IsClanWarDuel;
		public bool IsChallenge;

		/// <summary>
		/// The endless-mode ticket played with; null when none.
		/// </summary>
		public TicketRef ticket;

		/// <summary>
		/// How many of the leading rooms are unique; the level loader sets it.
		/// </summary>
		public int uniqueRoomsCount;

		/// <summary>
		/// The skin of the opponent's units; empty when they keep their own.
		/// </summary>
		public string OpponentSkinId;

		/// <summary>
		/// The specialist units (robots) defending the mission, by unit id; empty when none.
		/// </summary>
		public Dictionary<string, DefensiveUnitRef> enemySpecialists = new Dictionary<string, DefensiveUnitRef>();

		/// <summary>
		/// The template each of the mission's defensive units is built from.
		/// </summary>
		public Dictionary<DefensiveUnitRef, DefensiveUnitTemplateRef> templateRefs = new Dictionary<DefensiveUnitRef, DefensiveUnitTemplateRef>();

		/// <summary>
		/// A duel against another player's base.
		/// </summary>
		public bool IsPVP
		{
			get { return pvpBossData != null; }
		}

		public DefensiveUnitTemplateRef GetTemplateRef(DefensiveUnitRef unit)
		{
			DefensiveUnitTemplateRef templateRef;
			templateRefs.TryGetValue(unit, out templateRef);
			return templateRef;
		}

		public Dictionary<string, DefensiveUnitRef> GetEnemySpecialists()
		{
			return enemySpecialists;
		}
	}
}
