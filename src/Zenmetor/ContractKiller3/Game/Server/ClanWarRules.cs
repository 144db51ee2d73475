using System;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The clan's war: until its end the members may not change.
	/// </summary>
	public class ClanWarRules
	{
		public DateTime warEndTime;

		public bool IsWarFinished(DateTime now)
		{
			return now >= warEndTime;
		}
	}
}
