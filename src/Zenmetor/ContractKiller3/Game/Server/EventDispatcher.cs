/*
 * Keeps an ordered list of callbacks and calls each one with the dispatched argument, in the order
 * they were added.
 */
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	public class EventDispatcher<T>
	{
		public delegate void Listener(T arg);

		private readonly List<Listener> _listeners = new List<Listener>();

		public void AddListener(Listener listener)
		{
			if (null == listener)
			{
				throw new System.InvalidOperationException("Can't add null listener");
			}

			_listeners.Add(listener);
		}

		public void RemoveListener(Listener listener)
		{
			_listeners.Remove(listener);
		}

		public void Clear()
		{
			_listeners.Clear();
		}

		/// <summary>
		/// Adding or removing listeners from inside a callback changes the list during this
		/// foreach, which throws.
		/// </summary>
		public void Dispatch(T arg)
		{
			foreach (var listener in _listeners)
			{
				listener(arg);
			}
		}
	}
}
