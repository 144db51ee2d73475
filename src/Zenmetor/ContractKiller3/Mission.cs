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
		/// The template each of the mission's defensive units is built from.
		/// </summary>
		public Dictionary<DefensiveUnitRef, DefensiveUnitTemplateRef> templateRefs = new Dictionary<DefensiveUnitRef, DefensiveUnitTemplateRef>();

		public DefensiveUnitTemplateRef GetTemplateRef(DefensiveUnitRef unit)
		{
			DefensiveUnitTemplateRef templateRef;
			templateRefs.TryGetValue(unit, out templateRef);
			return templateRef;
		}
	}
}
