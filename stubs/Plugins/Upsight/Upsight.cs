// A plain stand-in for the Upsight analytics SDK: it sends nothing anywhere and only logs and keeps the events and user attributes it is given.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Logs each call with an "Upsight: " prefix and keeps what it was given, so that a caller can read
/// it back: the events in the order recorded, each with its properties, and the user attributes by
/// name. An attribute never set reads as its type's default. Reset clears it all.
/// </summary>
public static class Upsight
{
	public class RecordedEvent
	{
		public string name;
		public Dictionary<string, object> properties;
	}

	const string Prefix = "Upsight: ";

	static readonly List<RecordedEvent> eventList = new List<RecordedEvent>();
	static readonly Dictionary<string, object> attributeTable = new Dictionary<string, object>();

	public static IList<RecordedEvent> events { get; } = eventList.AsReadOnly();

	/// <summary>Keeps a copy of the properties (none for null).</summary>
	public static void recordCustomEvent(string eventName, Dictionary<string, object> properties)
	{
		Debug.Log(Prefix + "recordCustomEvent " + eventName);
		eventList.Add(new RecordedEvent
		{
			name = eventName,
			properties = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties),
		});
	}

	public static void setUserAttributesInt(string key, int value)
	{
		SetUserAttribute(key, value);
	}

	public static void setUserAttributesString(string key, string value)
	{
		SetUserAttribute(key, value);
	}

	public static void setUserAttributesBool(string key, bool value)
	{
		SetUserAttribute(key, value);
	}

	public static int getUserAttributesInt(string key)
	{
		return GetUserAttribute(key, 0);
	}

	public static string getUserAttributesString(string key)
	{
		return GetUserAttribute<string>(key, null);
	}

	public static bool getUserAttributesBool(string key)
	{
		return GetUserAttribute(key, false);
	}

	public static void Reset()
	{
		eventList.Clear();
		attributeTable.Clear();
	}

	static void SetUserAttribute(string key, object value)
	{
		Debug.Log(Prefix + "setUserAttributes " + key + " = " + value);
		attributeTable[key] = value;
	}

	static T GetUserAttribute<T>(string key, T defaultValue)
	{
		object value;
		return attributeTable.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
	}
}
