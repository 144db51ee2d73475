using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The wait shown over the screen while the game waits for the server; each ShowModal is
	/// paired with a HideModal, and the wait stays up until the last one is hidden.
	/// </summary>
	public static class DialogWait
	{
		public static int shownCount { get; private set; }

		public static bool IsShown
		{
			get { return shownCount > 0; }
		}

		public static void ShowModal()
		{
			shownCount++;
		}

		public static void HideModal()
		{
			shownCount = Mathf.Max(0, shownCount - 1);
		}
	}
}
