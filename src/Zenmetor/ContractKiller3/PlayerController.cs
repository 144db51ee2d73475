using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The player in a mission: the Protagonist is the player's unit.
	/// </summary>
	public class PlayerController : MonoBehaviour
	{
		public Unit Protagonist;
		public PlayerCameraController PlayerCameraController;
	}
}
