namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Gives the tutorial HUD that is up now; null when none is.
	/// </summary>
	public interface ITutorialHUDProvider
	{
		TutorialHUD hud { get; }
	}
}
