/*
 * The catalogue JSON is decoded into a Document, each raw record becomes the model class
 * registered for its group name, and records are indexed both in the order read and by id. Lookups
 * by id filter that id's records by type, so records of different types may share an id. Common
 * values and overrides stay as raw decoded values until read, when Convert makes them the
 * requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.JSON;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The catalogue read from the game's reference data: a JSON document with the common values
	/// ("values": key to value), the remote overrides of record fields ("overrides": record id to
	/// field to value) and the records ("records": record type name to a list of records).
	/// </summary>
	public class Reference : IClientRuntimeReference
	{
		private class Document
		{
			public Dictionary<string, object> values;
			public Dictionary<string, Dictionary<string, object>> overrides;
			public Dictionary<string, List<object>> records;
		}

		private readonly List<EntityRef> _records = new List<EntityRef>();
		/// <summary>
		/// For each id, every record with that id in the order read; duplicates are kept, not
		/// replaced.
		/// </summary>
		private readonly Dictionary<InternedString, List<EntityRef>> _byId = new Dictionary<InternedString, List<EntityRef>>();
		private readonly Dictionary<string, object> _values;
		private readonly Dictionary<string, Dictionary<string, object>> _overrides;

		/// <summary>
		/// Reads the whole stream. An unknown record type throws.
		/// </summary>
		public static Reference Load(Stream data)
		{
			string json;
			using (var reader = new StreamReader(data))
				json = reader.ReadToEnd();
			return new Reference(JSONCodec.Decode<Document>(json, RefUtils.MODEL_TYPE_PREFIX));
		}

		private Reference(Document document)
		{
			// A section missing from the JSON becomes an empty dictionary, so later lookups need
			// no null checks.
			_values = document.values ?? new Dictionary<string, object>();
			_overrides = document.overrides ?? new Dictionary<string, Dictionary<string, object>>();

			foreach (var group in document.records ?? new Dictionary<string, List<object>>())
			{
				Type type = EntityValuesSetterData.GetRecordType(group.Key);
				if (type == null)
					throw new InvalidDataException("Unknown record type in the reference: " + group.Key);

				foreach (var value in group.Value)
				{
					var record = (EntityRef)Convert(value, type);
					// refClass is set after conversion from the group key the record was listed
					// under.
					record.refClass = group.Key;
					_records.Add(record);

					List<EntityRef> sameId;
					if (!_byId.TryGetValue(record.id, out sameId))
						_byId.Add(record.id, sameId = new List<EntityRef>());
					sameId.Add(record);
				}
			}
		}

		public IEnumerable<EntityRef> records
		{
			get { return _records; }
		}

		/// <summary>
		/// Logs an error when Find gives nothing, but still returns null.
		/// </summary>
		public T Get<T>(InternedString id) where T : class
		{
			T found = Find<T>(id);
			if (found == null)
				Debug.LogError(string.Format("Reference: no {0} with id '{1}'", typeof(T).Name, (string)id));
			return found;
		}

		public T Find<T>(InternedString id) where T : class
		{
			List<EntityRef> sameId;
			// A null or unknown id gives null; otherwise the first record with that id that is a T
			// wins. Example: if id x holds records A then B and only B is a T, B is returned.
			if (id.IsNull() || !_byId.TryGetValue(id, out sameId))
				return null;
			return sameId.OfType<T>().FirstOrDefault();
		}

		public List<T> GetAll<T>() where T : class
		{
			return _records.OfType<T>().ToList();
		}

		/// <summary>
		/// Keeps the first T for each id in the order read; a later T with the same id is skipped,
		/// so Add never meets a duplicate key.
		/// </summary>
		public Dictionary<InternedString, EntityRef> GetRefDict<T>() where T : class
		{
			var result = new Dictionary<InternedString, EntityRef>();
			foreach (var record in _records)
			{
				if (record is T && !result.ContainsKey(record.id))
					result.Add(record.id, record);
			}
			return result;
		}

		public T GetOverrideOrDefault<T>(InternedString id, string propertyName, T defaultValue)
		{
			Dictionary<string, object> fields;
			object value;
			if (id.IsNull() || !_overrides.TryGetValue(id, out fields) || !fields.TryGetValue(propertyName, out value))
				return defaultValue;
			// A stored value that is not already a T, such as a number decoded as another numeric
			// type, is re-encoded and decoded as T by Convert.
			return (T)Convert(value, typeof(T));
		}

		public T GetCommonValue<T>(string key, T defaultValue)
		{
			object value;
			return _values.TryGetValue(key, out value) ? (T)Convert(value, typeof(T)) : defaultValue;
		}

		public string GetString(string key)
		{
			// Absence is only logged; the null default still goes back to the caller.
			if (!_values.ContainsKey(key))
				Debug.LogError("Reference: no common value '" + key + "'");
			return GetCommonValue<string>(key, null);
		}

		public string GetStringOrDefault(string key, string defaultValue)
		{
			return GetCommonValue(key, defaultValue);
		}

		public bool GetBoolOrDefault(string key, bool defaultValue)
		{
			return GetCommonValue(key, defaultValue);
		}

		/// <summary>
		/// A value as read from the JSON (a number, string, list or object) made into the type.
		/// </summary>
		private static object Convert(object value, Type type)
		{
			// A null or already-fitting value is returned as is, skipping the JSON round trip.
			if (value == null || type.IsInstanceOfType(value))
				return value;
			return JSONCodec.Decode(JSONCodec.Encode(value, false), type, RefUtils.MODEL_TYPE_PREFIX);
		}
	}
}
