namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The catalogue as the client reads it at run time, with its common values by key.
	/// </summary>
	public interface IClientRuntimeReference : IReference
	{
		/// <summary>
		/// Null, with an error logged, when the key is absent.
		/// </summary>
		string GetString(string key);

		string GetStringOrDefault(string key, string defaultValue);

		bool GetBoolOrDefault(string key, bool defaultValue);
	}
}
