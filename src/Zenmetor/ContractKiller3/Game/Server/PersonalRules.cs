using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's personal contribution: the level that the contribution experience reaches in
	/// the catalogue's contribution levels.
	/// </summary>
	public class PersonalRules
	{
		protected readonly PlayRules _playRules;

		public PersonalRules(PlayRules playRules)
		{
			_playRules = playRules;
		}

		/// <summary>
		/// The contribution levels by their level number.
		/// </summary>
		public virtual Dictionary<int, PersonalContributionLevelRef> GetContributionLevelRefs()
		{
			return _playRules.reference.GetAll<PersonalContributionLevelRef>().ToDictionary(l => l.level);
		}

		public virtual PersonalContributionLevelRef GetMaxLevelRef()
		{
			return GetContributionLevelRefs().Values.OrderBy(l => l.level).LastOrDefault();
		}

		/// <summary>
		/// The highest level whose required experience the player has; the lowest level when none
		/// is reached.
		/// </summary>
		public PersonalContributionLevelRef GetContributionLevelRef()
		{
			var levels = GetContributionLevelRefs().Values.OrderBy(l => l.level).ToList();
			var reached = levels.LastOrDefault(l => l.xp_req <= _playRules.gameState.contribExp);
			return reached ?? levels.FirstOrDefault();
		}
	}
}
