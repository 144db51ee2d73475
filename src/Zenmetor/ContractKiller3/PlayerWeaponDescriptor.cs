/*
 * A weapon record is paired with the player's upgrades on it, and the weapon's stats are exposed
 * as read-only properties that read the record on every access, so nothing is cached. Only the
 * robot-shield values consult the upgrade list; every other stat comes from the record alone.
 */
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A weapon as the player holds it: the weapon and the upgrades it has.
	/// </summary>
	public class PlayerWeaponDescriptor
	{
		/// <summary>
		/// Neither field can be reassigned, but the list is the caller's own object, so upgrades
		/// later added to or removed from it change what the robot-shield properties return.
		/// </summary>
		public readonly PlayerWeaponRef Ref;
		public readonly List<UpgradeRef> upgrades;

		/// <summary>
		/// Nothing is checked here: a null weaponRef fails on the first stat read, and a null list
		/// fails on the first robot-shield read.
		/// </summary>
		public PlayerWeaponDescriptor(PlayerWeaponRef weaponRef, List<UpgradeRef> upgrades)
		{
			Ref = weaponRef;
			this.upgrades = upgrades;
		}

		/// <summary>
		/// Another name for Ref.
		/// </summary>
		public PlayerWeaponRef WeaponRef { get { return Ref; } }
		public string id { get { return Ref.id; } }
		public string lid { get { return Ref.lid; } }
		/// <summary>
		/// type and fire_rate go through the record's Get_ accessors, while the other stats read
		/// its fields directly.
		/// </summary>
		public WeaponType type { get { return Ref.Get_type(); } }
		public float fire_rate { get { return Ref.Get_fire_rate(); } }

		public AccuracyDataSet accuracy_data_set_hip
		{
			// A new AccuracyDataSet is built on every read, from the hip fields here and from the
			// zoom fields in the property below.
			get { return new AccuracyDataSet { dispersion = Ref.dispersion_hip, maxDispersion = Ref.max_dispersion_hip }; }
		}

		public AccuracyDataSet accuracy_data_set_zoom
		{
			get { return new AccuracyDataSet { dispersion = Ref.dispersion_zoom, maxDispersion = Ref.max_dispersion_zoom }; }
		}

		// The robot-shield parameters are the weapon's own once it holds an evolution tier.
		public float robot_shield_damage { get { return RobotParameter(UpgradeType.weapon_parameter_robot_shield_damage); } }
		public float robot_shield_critical_chance { get { return RobotParameter(UpgradeType.weapon_parameter_robot_shield_critical_chance); } }
		public float robot_shield_critical_damage { get { return RobotParameter(UpgradeType.weapon_parameter_robot_shield_critical_damage); } }
		public float robot_shield_distortion { get { return RobotParameter(UpgradeType.weapon_parameter_robot_shield_distortion); } }
		public float robot_shield_bleed_through { get { return RobotParameter(UpgradeType.weapon_parameter_robot_shield_bleed_through); } }

		public string icon_hud { get { return Ref.icon_hud; } }
		public string hud_scope { get { return Ref.hud_scope; } }
		public string prefab_slider { get { return Ref.prefab_slider; } }
		public string prefab_silencer { get { return Ref.prefab_silencer; } }
		public string shoot_sound_id { get { return Ref.shoot_sound_id; } }
		public string silenced_shoot_sound_id { get { return Ref.silenced_shoot_sound_id; } }
		public string reload_sound_id { get { return Ref.reload_sound_id; } }
		public FireType fire_type { get { return Ref.fire_type; } }
		public int clip_size { get { return Ref.clip_size; } }
		public int bullets_per_shot { get { return Ref.bullets_per_shot; } }
		public int bullets_in_burst { get { return Ref.bullets_in_burst; } }
		public float reload_time { get { return Ref.reload_time; } }
		public float bullet_speed { get { return Ref.bullet_speed; } }
		public bool silenced { get { return Ref.silenced; } }
		public bool have_scope { get { return Ref.have_scope; } }
		public float damage_value { get { return Ref.damage_value; } }
		public float damage_delta { get { return Ref.damage_delta; } }
		public float human_multiplier { get { return Ref.human_multiplier; } }
		public float turrets_multiplier { get { return Ref.turrets_multiplier; } }
		public float explosives_multiplier { get { return Ref.explosives_multiplier; } }
		public bool is_stun { get { return Ref.is_stun; } }
		public float headshot_damage_multiplier { get { return Ref.headshot_damage_multiplier; } }
		public float crit_chance { get { return Ref.crit_chance; } }
		public float crit_damage_multiplier { get { return Ref.crit_damage_multiplier; } }
		public float crit_cooldown { get { return Ref.crit_cooldown; } }
		public float overheat_time { get { return Ref.overheat_time; } }
		public float cooling_time { get { return Ref.cooling_time; } }
		public float crosshair_wander { get { return Ref.crosshair_wander; } }
		public float zooming_fov { get { return Ref.zooming_fov; } }
		public float zooming_fov_max { get { return Ref.zooming_fov_max; } }
		public float fake_zooming_fov_min_multiplier { get { return Ref.fake_zooming_fov_min_multiplier; } }
		public float fake_zooming_fov_max_multiplier { get { return Ref.fake_zooming_fov_max_multiplier; } }
		public float timeBeforeReloadOnScope { get { return Ref.timeBeforeReloadOnScope; } }
		public float delay_before_start_shooting { get { return Ref.delay_before_start_shooting; } }
		public float charges_per_second { get { return Ref.charges_per_second; } }
		public int max_charges { get { return Ref.max_charges; } }

		/// <summary>
		/// The flag is true when at least one upgrade has the evolution-tier parameter, however
		/// many do, and false for an empty list; the list is scanned again on every read.
		/// </summary>
		private float RobotParameter(UpgradeType parameter)
		{
			return Ref.GetBaseRobotParameterValue(parameter, upgrades.Exists(u => u.parameter_id == UpgradeType.weapon_parameter_evolution_tier));
		}

		/// <summary>
		/// The record's reference and this one upgrade go to InventoryUtils; this descriptor's
		/// upgrade list is not consulted.
		/// </summary>
		public long GetAdditionalUpgradePower(UpgradeRef upgrade)
		{
			return InventoryUtils.GetAdditionalUpgradePower(Ref.reference, upgrade);
		}
	}
}
