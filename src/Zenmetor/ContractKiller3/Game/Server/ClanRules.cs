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

		public bool IsInClan()
		{
			return state != null;
		}

		public string GetClanName()
		{
			return state == null ? string.Empty : state.name;
		}

		public IEnumerable<ClanMemberState> GetClanMembers()
		{
			return members;
		}

		/// <summary>
		/// The highest clan level whose experience is reached; the level numbered minLevel when
		/// none is.
		/// </summary>
		public ClanLevelRef FindClanLevelByXp(long exp, int minLevel)
		{
			ClanLevelRef found = null;
			foreach (ClanLevelRef level in Env.play.reference.GetAll<ClanLevelRef>())
			{
				if (level.exp_req <= exp && (found == null || level.level > found.level))
					found = level;
			}
			return found ?? Env.play.reference.GetAll<ClanLevelRef>().Find(l => l.level == minLevel);
		}

		/// <summary>
		/// What the player's rank lets them do to another member: the leader promotes and
		/// demotes, an officer or the leader kicks a member of a lower rank and invites while the
		/// clan has room.
		/// </summary>
		public bool ICanPromoteUser(ClanMemberState member)
		{
			ClanMemberState me = GetCurrentMember();
			return me != null && me != member && me.rank == ClanMemberState.Rank.ClanLeader && member.rank < ClanMemberState.Rank.ClanLeader;
		}

		public bool ICanDemoteUser(ClanMemberState member)
		{
			ClanMemberState me = GetCurrentMember();
			return me != null && me.rank == ClanMemberState.Rank.ClanLeader && member.rank == ClanMemberState.Rank.Officer;
		}

		public bool ICanKickUser(ClanMemberState member)
		{
			ClanMemberState me = GetCurrentMember();
			return me != null && me.rank > ClanMemberState.Rank.Member && member.rank < me.rank;
		}

		public bool ICanSendInvite()
		{
			ClanMemberState me = GetCurrentMember();
			return me != null && me.rank > ClanMemberState.Rank.Member && members.Count < Env.play.rules.consts.ClanMembersCountMax;
		}
	}
}
