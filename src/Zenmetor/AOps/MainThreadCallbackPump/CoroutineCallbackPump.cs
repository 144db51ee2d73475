using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.AOps.Coroutines;

namespace Zenmetor.AOps.MainThreadCallbackPump
{
	/// <summary>
	/// Runs callbacks queued from any thread on the main thread, on a later frame, in the order
	/// they were queued.
	/// </summary>
	public class CoroutineCallbackPump
	{
		private readonly Queue<Action> _callbacks = new Queue<Action>();

		public CoroutineCallbackPump(CoroutineStarter starter)
		{
			starter.StartCoroutine(Pump());
		}

		public void CallOnMainThread(Action callback)
		{
			lock (_callbacks)
				_callbacks.Enqueue(callback);
		}

		/// <summary>
		/// A callback that throws is logged, and the others still run.
		/// </summary>
		private IEnumerator Pump()
		{
			while (true)
			{
				yield return null;

				Action[] callbacks;
				lock (_callbacks)
				{
					callbacks = _callbacks.ToArray();
					_callbacks.Clear();
				}

				foreach (var callback in callbacks)
				{
					try
					{
						callback();
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
					}
				}
			}
		}
	}
}
