// Part of the game's server stand-in: the clan officers' commands.

using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Removes a player from the clan.
	/// </summary>
	public class RemoveFromClanCmdParams
	{
		public string playerId;
	}

	public class RemoveFromClanCmdResponse : CmdResponse
	{
		public enum Status
		{
			Success,
			InvalidAccessLevel,
			CannotRemoveLeader,
			NoClan,
			ClanWarNotEnded,
		}

		public Status status;
		public string playerId;
	}

	public class Cmd_removeFromClan : Cmd<RemoveFromClanCmdParams, RemoveFromClanCmdResponse>
	{
	}

	/// <summary>
	/// Declines a player's request to join the clan.
	/// </summary>
	public class Cmd_deleteClanJoinRequest : Cmd<Cmd_deleteClanJoinRequest.Request.Parameters, Cmd_deleteClanJoinRequest.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string playerId;
			}
		}

		public class Response : CmdResponse
		{
			public string playerId;
		}
	}

	/// <summary>
	/// Invites a player to the clan.
	/// </summary>
	public class Cmd_sendClanInvite : Cmd<Cmd_sendClanInvite.Request.Parameters, Cmd_sendClanInvite.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string playerId;
			}
		}

		public class Response : CmdResponse
		{
			public string playerId;
		}
	}
}
