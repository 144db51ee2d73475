using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// Moves a UI element between its set positions, by number.
	/// </summary>
	public class UIPositionsSwitcher : MonoBehaviour
	{
		public Vector3[] Positions = new Vector3[0];

		public int PositionNumber { get; private set; }

		public void SetPositionNumber(int number)
		{
			PositionNumber = number;
			transform.localPosition = Positions[number];
		}
	}
}
