using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The record types that the catalogue's values are set into, by name: every EntityRef type of
	/// the game. The reference loader reads each group of records into the type named here.
	/// </summary>
	public static class EntityValuesSetterData
	{
		private static Dictionary<string, Type> _recordTypes;

		public static void Init()
		{
			if (_recordTypes != null)
				return;

			_recordTypes = typeof(EntityRef).Assembly.GetTypes()
				.Where(t => typeof(EntityRef).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
				.ToDictionary(t => t.Name);
		}

		/// <summary>
		/// Null when no record type has the name.
		/// </summary>
		public static Type GetRecordType(string name)
		{
			Init();
			Type type;
			return _recordTypes.TryGetValue(name, out type) ? type : null;
		}
	}
}
