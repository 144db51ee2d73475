using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's clan: its state (null when the player is in none) and its members.
	/// </summary>
	public class ClanRules
	{
		public ClanState state;
		public List<ClanMemberState> members = new List<ClanMemberState>();

		/// <summary>
		/// The player's own membership; null when they are not a member.
		/// </summary>
		public ClanMemberState GetCurrentMember()
		{
			string playerId = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId;
			return members.Find(m => m.playerId == playerId);
		}
	}
}
