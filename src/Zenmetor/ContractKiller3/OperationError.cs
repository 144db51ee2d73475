namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// An operation's error as the player is shown it; with no code, the error is unknown.
	/// </summary>
	public class OperationError
	{
		public string code = "unknown";

		public string GetPrintoutForUI()
		{
			return "Error: " + code;
		}
	}
}
