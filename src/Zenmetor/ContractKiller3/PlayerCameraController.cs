using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player's view: the camera the mission is seen through.
	/// </summary>
	public class PlayerCameraController : MonoBehaviour
	{
		public Camera Camera;
	}
}
