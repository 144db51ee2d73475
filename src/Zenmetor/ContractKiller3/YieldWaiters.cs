using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Yield instructions shared by every coroutine, so none is made anew for each wait.
	/// </summary>
	public static class YieldWaiters
	{
		public static readonly WaitForEndOfFrame WaitForEndOfFrame = new WaitForEndOfFrame();
	}
}
