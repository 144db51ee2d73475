/*
 * Each Message type's instance is made on the first Get<T> and kept in a static dictionary, so all
 * callers share it and its subscribers; UnsubscribeFromAll reaches only messages created so far.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Holds the one instance of each message type.
/// </summary>
public static class GameMessenger
{
	private static readonly Dictionary<Type, Message> _messages = new Dictionary<Type, Message>();

	public static T Get<T>() where T : Message, new()
	{
		Message message;
		if (!_messages.TryGetValue(typeof(T), out message))
		{
			message = new T();
			_messages.Add(typeof(T), message);
		}
		return (T)message;
	}

	public static void UnsubscribeFromAll(Message.ISubscriber subscriber)
	{
		foreach (var message in _messages.Values)
			message.Unsubscribe(subscriber);
	}
}
