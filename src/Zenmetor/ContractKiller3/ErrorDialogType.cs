namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// What the network-error dialog's button does: close it, or restart the game.
	/// </summary>
	public enum ErrorDialogType
	{
		Close,
		Restart
	}
}
