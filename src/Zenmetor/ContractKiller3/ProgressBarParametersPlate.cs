using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A bar for each upgrade parameter, filled to its value out of its most, and with the value
	/// after the upgrade while one is offered. Each bar is a child named after its parameter.
	/// </summary>
	public class ProgressBarParametersPlate : MonoBehaviour
	{
		public void Init(IUpgradeParametersInfoProvider provider, bool showUpgrade)
		{
			transform.DestroyChildren();
			for (int i = 0; i < provider.GetParametersCount(); i++)
			{
				GameObject bar = new GameObject(provider.GetParameterName(i));
				bar.PlaceUnderAndApplyLayer(transform);
				float max = provider.GetParameterMaxValue(i);
				bar.AddComponent<UISlider>().value = provider.GetParameterValue(i) / max;
				GameObject upgraded = new GameObject("Upgraded");
				upgraded.PlaceUnderAndApplyLayer(bar.transform);
				upgraded.AddComponent<UISlider>().value = provider.GetParameterUpgradedValue(i) / max;
				upgraded.SetActive(showUpgrade);
			}
		}
	}
}
