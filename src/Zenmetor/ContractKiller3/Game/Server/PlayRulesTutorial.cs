/*
 * Each item is found in two steps: an id string is read from the reference's common values, then
 * the record of the wanted type is fetched by that id with Get. A missing key gives a null id
 * through the null default. The weapon to upgrade is fetched by the assault weapon's id, so both
 * name the same record.
 */
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The items the guided tutorial hands out, named by the catalogue's common values.
	/// </summary>
	public static class PlayRulesTutorial
	{
		public static string GetAssaultWeaponId(IReference reference)
		{
			return reference.GetCommonValue<string>("tutorial_assault_weapon_id", null);
		}

		public static PlayerWeaponRef GetWeaponForUpgradeRef(IReference reference)
		{
			return reference.Get<PlayerWeaponRef>(GetAssaultWeaponId(reference));
		}

		public static WeaponUpgradeRef GetWeaponUpgradeRef(IReference reference)
		{
			return reference.Get<WeaponUpgradeRef>(reference.GetCommonValue<string>("tutorial_weapon_upgrade_id", null));
		}

		public static BaseUpgradeRef GetBaseUpgradeRef(IReference reference)
		{
			return reference.Get<BaseUpgradeRef>(reference.GetCommonValue<string>("tutorial_base_upgrade_id", null));
		}
	}
}
