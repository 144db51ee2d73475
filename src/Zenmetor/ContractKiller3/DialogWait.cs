using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The wait shown over the screen while the game waits for the server; each ShowModal is
	/// paired with a HideModal, and the wait stays up until the last one is hidden.
	/// </summary>
	public static class DialogWait
	{
		private static int _shownCount;

		public static bool IsShown
		{
			get { return _shownCount > 0; }
		}

		public static void ShowModal()
		{
			_shownCount++;
		}

		public static void HideModal()
		{
			_shownCount = Mathf.Max(0, _shownCount - 1);
		}
	}
}
