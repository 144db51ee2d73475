using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// A progress bar with a second bar behind it that shows the value before the last loss; Reset
	/// brings the lagging bar up to the current value.
	/// </summary>
	public class LaggingProgressBar : MonoBehaviour
	{
		public UISlider slider;
		public UIWidget laggingBar;

		public float laggingValue { get; private set; }

		public void Reset()
		{
			laggingValue = slider.value;
		}
	}
}
