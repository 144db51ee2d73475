using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A player's weapons, a plate for each player weapon: the icon of its type and its power, the
	/// evolved power for an evolved one.
	/// </summary>
	[RequireComponent(typeof(UIGrid))]
	public class WeaponsPanel : MonoBehaviour
	{
		private const string PLATE_PATH = "GUI/Menu/Prefabs/BaseWeaponPlate";

		public void Init(Func<List<string>> getWeapons,
			Func<PlayerWeaponRef, long> getWeaponPower,
			Func<PlayerWeaponRef, long> getWeaponEvolvePower,
			Func<PlayerWeaponRef, bool> getIsWeaponEvolved)
		{
			UIGrid grid = GetComponent<UIGrid>();
			grid.transform.DestroyChildren();
			foreach (string weaponId in getWeapons())
			{
				PlayerWeaponRef weapon = Env.play.reference.Find<PlayerWeaponRef>(weaponId);
				if (weapon == null)
					continue;
				GameObject go = Utils.LoadAndInstantiate(PLATE_PATH);
				go.name = weaponId;
				go.PlaceUnderAndApplyLayer(grid.transform);
				BaseWeaponPlate plate = go.GetComponent<BaseWeaponPlate>();
				plate.Init(weapon.Get_type());
				bool evolved = getIsWeaponEvolved(weapon);
				plate.Power.nonLocalizedText = UIUtil.ToShortString(evolved ? getWeaponEvolvePower(weapon) : getWeaponPower(weapon));
				plate.EvolvedMark.SetActive(evolved);
			}
			grid.Reposition();
		}
	}
}
