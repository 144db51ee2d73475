using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The settings screen, switched to from the top bar.
	/// </summary>
	public class SettingsScreen : MonoBehaviour
	{
	}
}
