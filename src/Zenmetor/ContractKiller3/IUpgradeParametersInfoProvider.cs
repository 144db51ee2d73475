namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The parameters an upgrade raises: each one's name, its value now, after the upgrade and at
	/// most.
	/// </summary>
	public interface IUpgradeParametersInfoProvider
	{
		int GetParametersCount();
		string GetParameterName(int index);
		float GetParameterValue(int index);
		float GetParameterUpgradedValue(int index);
		float GetParameterMaxValue(int index);
	}
}
