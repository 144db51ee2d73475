namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The missions a loading hint is for.
	/// </summary>
	public enum LoadingHintMissionType
	{
		any,
	}
}
