// Part of the Unity engine stand-in: player preferences kept in a plain text file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	// One line per key: a type letter (i, f or s), a tab, the key, a tab, the value; key and value are URI-escaped.
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, object> values;
		static string loadedFrom;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

		internal static void Reload()
		{
			lock (gate)
			{
				values = null;
			}
		}

		// Read on first use, and again when persistentDataPath has changed.
		static Dictionary<string, object> Values()
		{
			string path = FilePath;
			if (values != null && loadedFrom == path) return values;
			values = new Dictionary<string, object>();
			loadedFrom = path;
			if (!File.Exists(path)) return values;
			foreach (string line in File.ReadAllLines(path))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Uri.UnescapeDataString(parts[1]), text = Uri.UnescapeDataString(parts[2]);
				if (parts[0] == "i") values[key] = int.Parse(text, CultureInfo.InvariantCulture);
				else if (parts[0] == "f") values[key] = float.Parse(text, CultureInfo.InvariantCulture);
				else values[key] = text;
			}
			return values;
		}

		static void Write()
		{
			IEnumerable<string> lines = Values().Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Uri.EscapeDataString(kv.Value is float ? ((float)kv.Value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			File.WriteAllLines(FilePath, lines);
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (gate)
			{
				return key != null && Values().TryGetValue(key, out object v) && v is T ? (T)v : defaultValue;
			}
		}

		static void Change(Action<Dictionary<string, object>> change)
		{
			lock (gate)
			{
				change(Values());
				// Every Set call rewrites the whole file in this stub, whereas Unity keeps changes
				// in memory and writes them to disk only on Save or when the application quits.
				Write();
			}
		}

		public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
		public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
		public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
		public static void SetInt(string key, int value) => Change(d => d[key] = value);
		public static void SetFloat(string key, float value) => Change(d => d[key] = value);
		public static bool HasKey(string key) => Get<object>(key, null) != null;

		public static void Save()
		{
			lock (gate)
			{
				Write();
			}
		}
	}
}
