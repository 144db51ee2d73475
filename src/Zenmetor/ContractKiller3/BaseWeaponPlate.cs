using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon's plate: the icon of its type, and its power, marked when evolved.
	/// </summary>
	public class BaseWeaponPlate : MonoBehaviour
	{
		public UILabel Icon;
		public LabelLocalization Power;
		public GameObject EvolvedMark;

		public void Init(WeaponType type)
		{
			Icon.text = type.GetLocalizedIconName();
		}
	}
}
