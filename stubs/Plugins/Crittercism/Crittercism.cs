// A plain stand-in for the crash-report SDK: it reports nothing anywhere and only logs what it is given.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Zenmetor.Crittercism
{
	/// <summary>
	/// Logs each call with a "Crittercism: " prefix and keeps what it was given, so that a caller can
	/// read it back; Reset clears it all.
	/// </summary>
	public static class Crittercism
	{
		const string Prefix = "Crittercism: ";

		static readonly Dictionary<string, string> valueTable = new Dictionary<string, string>();
		static readonly List<string> breadcrumbList = new List<string>();
		static readonly List<Exception> exceptionList = new List<Exception>();

		public static bool isInited { get; private set; }
		public static string appId { get; private set; }
		public static string username { get; private set; }
		public static IDictionary<string, string> values { get; } = new ReadOnlyDictionary<string, string>(valueTable);
		public static IList<string> breadcrumbs { get; } = breadcrumbList.AsReadOnly();

		public static void Init(string appId)
		{
			Debug.Log(Prefix + "Init " + appId);
			Crittercism.appId = appId;
			isInited = true;
		}

		/// <summary>Keeps the value under the key (a null key is logged and ignored).</summary>
		public static void SetValue(string value, string key)
		{
			Debug.Log(Prefix + "SetValue " + key + " = " + value);
			if (key != null)
			{
				valueTable[key] = value;
			}
		}

		public static void SetUsername(string username)
		{
			Debug.Log(Prefix + "SetUsername " + username);
			Crittercism.username = username;
		}

		public static void LeaveBreadcrumb(string breadcrumb)
		{
			Debug.Log(Prefix + "LeaveBreadcrumb " + breadcrumb);
			breadcrumbList.Add(breadcrumb);
		}

		public static void LogHandledException(Exception e)
		{
			Debug.Log(Prefix + "LogHandledException " + (e == null ? "null" : e.GetType().FullName + ": " + e.Message));
			exceptionList.Add(e);
		}

		public static void Reset()
		{
			isInited = false;
			appId = null;
			username = null;
			valueTable.Clear();
			breadcrumbList.Clear();
			exceptionList.Clear();
		}
	}
}
