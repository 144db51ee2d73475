namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// How a weapon fires. Only burst is told apart; zero is any other fire type, so a weapon
	/// that names no fire type is not a burst weapon.
	/// </summary>
	public enum FireType
	{
		burst = 1
	}
}
