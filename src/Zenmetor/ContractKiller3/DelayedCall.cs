using System;
using System.Collections;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Calls an action later, on Env's coroutine starter.
	/// </summary>
	public static class DelayedCall
	{
		/// <summary>
		/// The delay is in game (scaled) time.
		/// </summary>
		public static void ExecuteAfterSeconds(Action action, float seconds)
		{
			Env.coroutineStarter.StartCoroutine(CoroutineUtils.WaitFor(seconds, action));
		}

		public static void ExecuteAfterFrames(Action action, int frames)
		{
			Env.coroutineStarter.StartCoroutine(AfterFrames(action, frames));
		}

		private static IEnumerator AfterFrames(Action action, int frames)
		{
			for (int i = 0; i < frames; i++)
				yield return null;
			action();
		}
	}
}
