namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What an achievement counts.
	/// </summary>
	public enum AchievementType
	{
		GainLevel,
	}
}
