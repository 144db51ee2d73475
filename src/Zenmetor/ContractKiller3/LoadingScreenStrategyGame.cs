using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The loading screen of a mission: the game's loading screen, put up before the level loads.
	/// </summary>
	public class LoadingScreenStrategyGame : ILoadingScreenStrategy
	{
		public void Show(Action onShown)
		{
			LoadingScreen.Show(onShown);
		}
	}
}
