using System;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The player's clan, through its rules.
	/// </summary>
	public class Clan : Service
	{
		public readonly ClanRules rules = new ClanRules();
		public readonly ClanWarRules warRules = new ClanWarRules();

		/// <summary>
		/// Asks the server for a player's profile; the callback gets the clan's name and level,
		/// the player's level and victory points and the profile.
		/// </summary>
		public void GetPlayerStats(string playerId, Action<string, int, int, long, IUserProfileData> onComplete)
		{
			Env.cgs.SendCmd_getPlayerStats(new Cmd_getPlayerStats.Request.Parameters { playerId = playerId }, response =>
			{
				onComplete(response.clanName, response.clanLevel, response.level, response.vp, new RemoteUserProfileData(response));
			});
		}

		/// <summary>
		/// The officers' requests: a change the server accepts is applied to the clan's members.
		/// </summary>
		public void SetRankInClan(string playerId, ClanMemberState.Rank rank, Action<Cmd_setRankInClan.Status> onComplete)
		{
			Env.cgs.SendCmd_setRankInClan(new Cmd_setRankInClan.Request.Parameters { playerId = playerId, rank = (int)rank }, response =>
			{
				ClanMemberState member = rules.members.Find(m => m.playerId == playerId);
				if (response.status == Cmd_setRankInClan.Status.Success && member != null)
					member.rank = rank;
				onComplete(response.status);
			});
		}

		public void KickFromClan(string playerId, Action<RemoveFromClanCmdResponse.Status> onComplete)
		{
			Env.cgs.SendCmd_removeFromClan(new RemoveFromClanCmdParams { playerId = playerId }, response =>
			{
				if (response.status == RemoveFromClanCmdResponse.Status.Success)
					rules.members.RemoveAll(m => m.playerId == playerId);
				onComplete(response.status);
			});
		}

		/// <summary>
		/// The callback gets the reply's status and, for a player who left a clan lately, until
		/// when they may not join.
		/// </summary>
		public void AcceptJoinRequest(ClanJoinRequest request, Action<Cmd_acceptClanJoinRequest.Status, DateTime> onComplete)
		{
			string playerId = request.playerInfo.playerId;
			Env.cgs.SendCmd_acceptClanJoinRequest(new Cmd_acceptClanJoinRequest.Request.Parameters { playerId = playerId }, response =>
			{
				if (response.status == Cmd_acceptClanJoinRequest.Status.Success)
				{
					rules.members.Add(new ClanMemberState
					{
						playerId = playerId,
						player_info = request.playerInfo,
						level = request.level,
						vp = request.vp,
						rank = ClanMemberState.Rank.Member,
					});
				}
				onComplete(response.status, response.lockTimeByLeaveClan);
			});
		}

		public void DeleteJoinRequest(ClanJoinRequest request, Action onSuccess, Action onFail)
		{
			Env.cgs.SendCmd_deleteClanJoinRequest(new Cmd_deleteClanJoinRequest.Request.Parameters { playerId = request.playerInfo.playerId }, response =>
			{
				if (response.IsOK)
					onSuccess();
				else
					onFail();
			});
		}

		public void SendInviteByPlayerId(string playerId, Action onSuccess, Action<Cmd_sendClanInvite.Response> onFail)
		{
			Env.cgs.SendCmd_sendClanInvite(new Cmd_sendClanInvite.Request.Parameters { playerId = playerId }, response =>
			{
				if (response.IsOK)
					onSuccess();
				else
					onFail(response);
			});
		}
	}
}
