using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The catalogue: every record by id, the records of a type, remote overrides of record fields,
	/// and the common values by key.
	/// </summary>
	public interface IReference
	{
		/// <summary>
		/// Null, with an error logged, when no record of that type has the id.
		/// </summary>
		T Get<T>(InternedString id) where T : class;

		/// <summary>
		/// Null when no record of that type has the id.
		/// </summary>
		T Find<T>(InternedString id) where T : class;

		/// <summary>
		/// A new list each call, in the order of the data.
		/// </summary>
		List<T> GetAll<T>() where T : class;

		Dictionary<InternedString, EntityRef> GetRefDict<T>() where T : class;

		T GetOverrideOrDefault<T>(InternedString id, string propertyName, T defaultValue);

		T GetCommonValue<T>(string key, T defaultValue);
	}
}
