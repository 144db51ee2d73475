// The game's localised texts, read from Data/Localization/strings.txt: KEY<TAB>TEXT lines, where a particular string's KEY is context|text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Zenmetor.Localization
{
	/// <summary>
	/// Looks texts up by localisation id in the strings table. The table is loaded on first use from
	/// Application.dataPath/Localization/strings.txt and loaded again when Application.dataPath changes.
	/// </summary>
	public static class Strings
	{
		/// <summary>Separates the context from the text in the key of a particular string, as in gettext.</summary>
		const char ContextSeparator = '\u0004';

		/// <summary>Stands for the context separator in the file.</summary>
		const char FileContextSeparator = '|';

		static readonly object sync = new object();
		static Dictionary<string, string> table;
		static string tableDataPath;

		/// <summary>The text for the id; an id with no entry gives the id itself (empty for null).</summary>
		public static string GetString(string id)
		{
			if (string.IsNullOrEmpty(id))
			{
				return string.Empty;
			}
			string text;
			return Table().TryGetValue(id, out text) ? text : id;
		}

		/// <summary>
		/// The text for the id formatted with the arguments; an id with no entry is used as the format
		/// itself. With no arguments the text is returned as it is.
		/// </summary>
		public static string GetStringFormat(string id, params object[] args)
		{
			string format = GetString(id);
			if (args == null || args.Length == 0)
			{
				return format;
			}
			try
			{
				return string.Format(CultureInfo.InvariantCulture, format, args);
			}
			catch (FormatException e)
			{
				Debug.LogError("Strings: bad format for \"" + id + "\": " + e.Message);
				return format;
			}
		}

		/// <summary>The text in the given context, gettext style; with no entry, the text itself.</summary>
		public static string GetParticularString(string context, string text)
		{
			if (text == null)
			{
				return string.Empty;
			}
			string translated;
			return Table().TryGetValue((context ?? string.Empty) + ContextSeparator + text, out translated) ? translated : text;
		}

		static Dictionary<string, string> Table()
		{
			List<string> warnings = null;
			Dictionary<string, string> current;
			lock (sync)
			{
				string dataPath = Application.dataPath;
				if (table == null || !string.Equals(dataPath, tableDataPath, StringComparison.Ordinal))
				{
					warnings = new List<string>();
					table = Load(dataPath, warnings);
					tableDataPath = dataPath;
				}
				current = table;
			}
			// Logged once the table is in place, so that a log handler may itself look texts up.
			if (warnings != null)
			{
				for (int i = 0; i < warnings.Count; i++)
				{
					Debug.LogWarning(warnings[i]);
				}
			}
			return current;
		}

		static Dictionary<string, string> Load(string dataPath, List<string> warnings)
		{
			Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.Ordinal);
			if (string.IsNullOrEmpty(dataPath))
			{
				warnings.Add("Strings: no data path, so no strings table");
				return result;
			}
			string path = Path.Combine(dataPath, "Localization", "strings.txt");
			string[] lines;
			try
			{
				lines = File.ReadAllLines(path, Encoding.UTF8);
			}
			catch (Exception e)
			{
				if (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
				{
					warnings.Add("Strings: no strings table at " + path + " (" + e.Message + ")");
					return result;
				}
				throw;
			}
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				int tab = line.IndexOf('\t');
				if (tab <= 0)
				{
					warnings.Add("Strings: " + path + " line " + (i + 1) + " is not KEY<TAB>TEXT, skipped");
					continue;
				}
				string key = line.Substring(0, tab).Replace(FileContextSeparator, ContextSeparator);
				result[key] = Unescape(line.Substring(tab + 1));
			}
			return result;
		}

		/// <summary>Turns the two-character sequences \n and \t into a newline and a tab.</summary>
		static string Unescape(string text)
		{
			if (text.IndexOf('\\') < 0)
			{
				return text;
			}
			StringBuilder sb = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length && (text[i + 1] == 'n' || text[i + 1] == 't'))
				{
					sb.Append(text[i + 1] == 'n' ? '\n' : '\t');
					i++;
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
