namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the network-error dialog shows: its caption, message, the error's printout, and what
	/// its button does.
	/// </summary>
	public class NetworkErrorDesc
	{
		public string caption;
		public string message;
		public string printoutUI;
		public ErrorDialogType dialogType;
	}
}
