namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The screen that leads into the PvP modes.
	/// </summary>
	public class PVPLandingScreen : UnityEngine.MonoBehaviour
	{
	}
}
