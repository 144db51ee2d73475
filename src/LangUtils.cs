/*
 * Static helpers used across the game: null-safe delegate invocation, random and weighted random
 * picks, list appending, a null assertion, and string utilities for joining, bracket extraction
 * and abbreviations. PackDictionaryToString and UnPackDictionaryFromString form a pair that share
 * the ',' and ':' separators. The other helpers stand alone and keep no state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Debug = UnityEngine.Debug;

using UnityEngine;
using Object = UnityEngine.Object;

using Zenmetor.ContractKiller3.Model;

public static class LangUtils
{
	////Invoke //////////////////////////////////////////////////////////////////////////////////////////

	public static void InvokeEvent(this System.Action del)
	{
		// Calling a null delegate throws, so each overload fires only when at least one handler is
		// attached.
		if (del != null)
			del();
	}

	public static void InvokeEvent<T>(this System.Action<T> del, T param)
	{
		if (del != null)
			del(param);
	}

	public static void InvokeEvent<T1, T2>(this System.Action<T1, T2> del, T1 param1, T2 param2)
	{
		if (del != null)
			del(param1, param2);
	}

	public static void InvokeEvent<T1, T2, T3>(this System.Action<T1, T2, T3> del, T1 param1, T2 param2, T3 param3)
	{
		if (del != null)
			del(param1, param2, param3);
	}

	public static void InvokeEvent<T1, T2, T3, T4>(this System.Action<T1, T2, T3, T4> del, T1 param1, T2 param2, T3 param3, T4 param4)
	{
		if (del != null)
			del(param1, param2, param3, param4);
	}

	public static T GetRandomElement<T>(List<T> list)
	{
		// An empty list always throws.
		return list[UnityEngine.Random.Range(0, list.Count)];
	}

	/// <summary>
	/// Subtracts each weight in turn from a roll in [0, sum], and the entry that brings it to zero
	/// or below wins. Example: {a:1, b:3} with roll 2.5 gives 1.5 after a and -1.5 after b, so b is
	/// returned. An empty dictionary yields default(T).
	/// </summary>
	public static T GetRandomByWeights<T>(this Dictionary<T, float> dictionary)
	{
		var weightSum = 0f;
		foreach (var item in dictionary)
		{
			weightSum += item.Value;
		}

		var randomValue = UnityEngine.Random.Range(0, weightSum);
		foreach (var item in dictionary)
		{
			randomValue -= item.Value;
			if (randomValue <= 0)
			{
				return item.Key;
			}
		}

		return default(T);
	}

	public static void AddArray<T>(this List<T> list, T[] data)
	{
		for (int i = 0; i < data.Length; i++) list.Add(data[i]);
	}

	public static void AddCollection<T>(this List<T> list, IEnumerable<T> data)
	{
		if (data != null)
		foreach (var item in data)
			list.Add(item);
	}

	/// <summary>
	/// Value types are refused outright. Besides a plain null, an object whose Equals(null) is true
	/// also fails, as a destroyed Unity object does.
	/// </summary>
	public static T Assert<T>(T obj, string errMsg)
	{
		
		if (obj is ValueType)
			throw new Exception("Assertion for value types are not allowed.");
		
		if (obj != null && obj.Equals(null))
			throw new Exception("Assert(): " + errMsg);
		if (obj == null)
			throw new Exception("Assert(): " + errMsg);
		return obj;
	}


	/// <summary>
	/// Parsing ignores case, and an unknown name makes Enum.Parse throw.
	/// </summary>
	public static T StringToEnum<T>(string input)
	{
		return (T)Enum.Parse(typeof(T), input, true);
	}


	/// <summary>
	/// Takes the first opening match and the last closing match and returns what lies between,
	/// starting one character after the opening index. Example: "a(b(c))" gives open 1 and close 6,
	/// so Substring(2, 4) returns "b(c)". Missing or misordered brackets give an empty string.
	/// </summary>
	public static string ExtractSubtringInBrackets(this string str, string openingBracket, string endingBracket)
	{
		int indexOpenBracket = str.IndexOf(openingBracket);
		int indexCloseBracket = str.LastIndexOf(endingBracket);

		if (indexOpenBracket >= 0 && indexCloseBracket >= 0 && indexCloseBracket > indexOpenBracket)
			return str.Substring(indexOpenBracket+1, indexCloseBracket - indexOpenBracket - 1);
		else
			return string.Empty;
	}

	/// <summary>
	/// For value types the null check never fails, so origin is always overwritten.
	/// </summary>
	public static void Override<T>(ref T origin, T other)
	{
		if (other != null) origin = other;
	}
	#region StringUtils
	public static string JoinToString<T>(IEnumerable<T> items, Func<T, string> converter)
	{
		return JoinToString(items, converter, ",");
	}

	/// <summary>
	/// Each item is followed by the separator, and then one trailing separator is cut. Example: [1,
	/// 2] with "," builds "1,2," and returns "1,2". No items give an empty string.
	/// </summary>
	public static string JoinToString<T>(IEnumerable<T> items, Func<T, string> converter, string separator)
	{
		StringBuilder buff = new StringBuilder();
		foreach (var item in items)
		{
			buff.Append(converter(item) + separator);
		}
		var result = buff.ToString();
		if (separator != string.Empty && result.EndsWith(separator))
			result = result.Substring(0, result.Length - separator.Length);
		return result;
	}

	public static string JoinToString(IEnumerable<string> items)
	{
		return JoinToString(items, s =>s);
	}

	public static string PackDictionaryToString<V>(Dictionary<string, V> data)
	{
		return LangUtils.JoinToString(data.Keys, k => k + ":" + data[k].ToString());
		
	}

	/// <summary>
	/// Reads the format PackDictionaryToString writes, such as "a:1,b:2", so keys and values must
	/// not contain ',' or ':'. A repeated key makes Add throw, and an element without ':' fails on
	/// pair[1].
	/// </summary>
	public static Dictionary<string, V> UnPackDictionaryFromString<V>(string data, Func<string, V> valueCaster)
	{
		Dictionary<string, V> result = new Dictionary<string, V>();
		if (string.IsNullOrEmpty(data))
			return result;
		
		foreach (var el in data.Split(','))
		{
			var pair = el.Split(':');
			result.Add(pair[0], valueCaster(pair[1]));
		}

		return result;
	}

	public static bool IsStringContains(string[] list, string str)
	{
		foreach (var s in list)
		{
			if (s == str)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Upper-cases the first letter of each word split on spaces or underscores, so "main_menu
	/// screen" becomes "MMS". Empty pieces from doubled separators are skipped.
	/// </summary>
	public static string AsAbbreviature(string s)
	{
		if (string.IsNullOrEmpty(s))
			return string.Empty;
		
		StringBuilder result = new StringBuilder();

		var words = s.Split(' ', '_');
		foreach (var word in words)
		{
			if (word.Length > 0)
			{
				result.Append(word[0]);
			}
		}

		return result.ToString().ToUpper();
	}

	#endregion

	public static DateTime GetEarliestDateTime(DateTime d1, DateTime d2)
	{
		if (d1 < d2)
			return d1;
		else
			return d2;
	}

	#region FileUtils

	public static string ShortResourcePath(this string resource)
	{
		resource = resource ?? string.Empty;
		return System.IO.Path.GetFileName(resource);
	}

	#endregion

	public static string DebugDump(Dictionary<String, String> json)
	{
		StringBuilder sb = new StringBuilder(256);
		foreach (var pair in json)
		{
			sb.Append(pair.Key).Append(":").Append(pair.Value).AppendLine();
		}
		return sb.ToString();
	}

	public static string Fmt(this string format, params object[] args)
	{
		return String.Format(format, args);
	}
	public static bool IsNullOrEmpty(this string s)
	{
		return string.IsNullOrEmpty(s);
	}
}
