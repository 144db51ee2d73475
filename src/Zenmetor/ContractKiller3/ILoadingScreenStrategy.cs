using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// How a loading screen is put up before a scene change; onShown runs once it is up.
	/// </summary>
	public interface ILoadingScreenStrategy
	{
		void Show(Action onShown);
	}
}
