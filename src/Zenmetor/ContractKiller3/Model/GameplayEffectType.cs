namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The kinds of gameplay effect; the data names them.
	/// </summary>
	public enum GameplayEffectType
	{
		none,
	}
}
