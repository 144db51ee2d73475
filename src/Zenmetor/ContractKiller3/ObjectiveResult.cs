namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// How an objective ended; None while it runs.
	/// </summary>
	public enum ObjectiveResult
	{
		None,
		Success,
		Failure,
		Forfeit,
	}
}
