namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// How far the player is through the elite mode's tutorial.
	/// </summary>
	public enum EliteModeTutorialState
	{
		NotStarted,
		Started,
		Completed,
	}
}
