using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The scope's zoom slider, set to the weapon's field-of-view range and the fake zoom
	/// multipliers shown at its ends.
	/// </summary>
	public class HUDTelescopicSlider : MonoBehaviour
	{
		private float _fovMin;
		private float _fovMax;
		private float _fakeMin;
		private float _fakeMax;

		public void Init(float fovMin, float fovMax, float fakeMin, float fakeMax)
		{
			_fovMin = fovMin;
			_fovMax = fovMax;
			_fakeMin = fakeMin;
			_fakeMax = fakeMax;
		}
	}
}
