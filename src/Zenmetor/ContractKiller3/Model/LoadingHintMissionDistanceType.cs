namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The mission ranges a loading hint is for.
	/// </summary>
	public enum LoadingHintMissionDistanceType
	{
		any,
	}
}
