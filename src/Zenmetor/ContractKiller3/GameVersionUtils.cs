/*
 * Reports whether the tutorial is in progress, and treats any exception thrown during the check as
 * true.
 */
using System;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3
{
	public static class GameVersionUtils
	{
		public static bool TutorialIsInProgressOrInUnknownState(GameState gameState)
		{
			bool result = false;
			try
			{
				result = gameState.TutorialData.InProgress();
			}
			catch (Exception)
			{
				result = true;
			}

			return result;
		}
	}
}
