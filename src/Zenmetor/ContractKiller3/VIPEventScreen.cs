using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The screen of the VIP event, which the VIP dialogs lead to.
	/// </summary>
	public class VIPEventScreen : MonoBehaviour
	{
	}
}
