using System;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The loading screen shown while the game moves on from a level or builds one.
	/// </summary>
	public static class LoadingScreen
	{
		public static bool IsShown { get; private set; }

		public static void ShowDefaultLoading()
		{
			IsShown = true;
		}

		/// <summary>
		/// Puts the screen up; onShown runs on the next frame, once it has been drawn.
		/// </summary>
		public static void Show(Action onShown)
		{
			IsShown = true;
			DelayedCall.ExecuteAfterFrames(onShown, 1);
		}

		public static void Hide()
		{
			IsShown = false;
		}

		/// <summary>
		/// The load behind the screen is done: the screen is left at once (onSkipped), as nothing
		/// waits on it.
		/// </summary>
		public static void LoadComplete(Action onSkipped)
		{
			LangUtils.InvokeEvent(onSkipped);
		}
	}
}
