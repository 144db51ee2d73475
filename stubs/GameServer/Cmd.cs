// Part of the game's server stand-in: the command base types that every Cmd_* derives from.

using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A request sent to the game's server; its answer comes on a later frame.
	/// </summary>
	public abstract class Cmd
	{
		/// <summary>
		/// The command's name as the server knows it: the type's name without "Cmd_".
		/// </summary>
		public string Name
		{
			get { return GetType().Name.Replace("Cmd_", string.Empty); }
		}
	}

	/// <summary>
	/// A command with its parameters; OnResponse is raised once, with the server's answer.
	/// </summary>
	public abstract class Cmd<TParameters, TResponse> : Cmd where TResponse : CmdResponse
	{
		public TParameters parameters;
		public TResponse response;

		public event Action<TResponse> OnResponse;

		internal void Answer(TResponse answer)
		{
			response = answer;
			if (OnResponse != null)
				OnResponse(answer);
		}
	}

	/// <summary>
	/// What every answer holds: "OK" or the reason the server refused, and the server's time.
	/// </summary>
	public class CmdResponse
	{
		public string result;
		public DateTime serverTime;

		public bool IsOK
		{
			get { return result == GameServerClient.OK; }
		}
	}

	/// <summary>
	/// The parameters of a purchase: the store item's id and what the client paid for it.
	/// </summary>
	public class BuyParameters
	{
		public string itemId;
		public string currencyType;
		public long currencyAmount;
		public bool withConversion;
	}
}
