namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The loading screen shown while the game moves on from a level.
	/// </summary>
	public static class LoadingScreen
	{
		public static bool IsShown { get; private set; }

		public static void ShowDefaultLoading()
		{
			IsShown = true;
		}
	}
}
