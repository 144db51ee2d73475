using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// The mission's HUD: the UI camera that the world plates are drawn with.
	/// </summary>
	public static class HUDController
	{
		public static Camera PlatesUICamera;
	}
}
