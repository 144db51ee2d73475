using System;
using System.Collections.Generic;

/// <summary>
/// Base of the game's messages: each concrete message declares its own ISubscriber and a Send
/// that reaches every subscriber through SendAll. One instance of each is kept by GameMessenger.
/// </summary>
public abstract class Message
{
	public interface ISubscriber
	{
	}

	private readonly List<ISubscriber> _subscribers = new List<ISubscriber>();

	/// <summary>
	/// A subscriber is held once, however often it subscribes.
	/// </summary>
	public void Subscribe(ISubscriber subscriber)
	{
		if (!_subscribers.Contains(subscriber))
			_subscribers.Add(subscriber);
	}

	public void Unsubscribe(ISubscriber subscriber)
	{
		_subscribers.Remove(subscriber);
	}

	/// <summary>
	/// Subscribers are called in the order they subscribed; one that unsubscribes during the send
	/// is not called after that, and one that subscribes during it is called from the next send.
	/// </summary>
	protected void SendAll(Action<ISubscriber> send)
	{
		foreach (var subscriber in _subscribers.ToArray())
		{
			if (_subscribers.Contains(subscriber))
				send(subscriber);
		}
	}
}
