using UnityEngine;

namespace Zenmetor.ContractKiller3.HUD
{
	/// <summary>
	/// A HUD bar that shows a current value as a fraction of its maximum.
	/// </summary>
	public class FractionBar : MonoBehaviour
	{
		public LaggingProgressBar Bar;

		public void SetValue(float cur, float max)
		{
			if (Bar != null)
			{
				Bar.slider.value = max > 0 ? cur / max : 0;
			}
		}
	}
}
