namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The kinds of ability; the data names them.
	/// </summary>
	public enum AbilityType
	{
		none,
	}
}
