using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A row of stars, the plate's children: as many show as the count, rounded up to a whole star.
	/// </summary>
	public class ItemStarsPlate : MonoBehaviour
	{
		public void SetCount(float count)
		{
			int shown = Mathf.CeilToInt(count);
			for (int i = 0; i < transform.childCount; i++)
			{
				transform.GetChild(i).gameObject.SetActive(i < shown);
			}
		}

		public void SetCount(PlayerWeaponRef weapon)
		{
			SetCount(weapon.stars);
		}

		/// <summary>
		/// A player weapon shows its stars; any other item none.
		/// </summary>
		public void SetCount(StoreItemRef storeItemRef)
		{
			var weapon = storeItemRef.item as PlayerWeaponRef;
			SetCount(weapon != null ? weapon.stars : 0f);
		}
	}
}
