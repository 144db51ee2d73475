using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A weapon the player can own. Its robot-shield parameters come with evolution; its power
	/// grows with its upgrades. typeRef is the weapon type record of its type, linked at cache
	/// time.
	/// </summary>
	public class PlayerWeaponRef : WeaponRef, ILocRef
	{
		[LocalizableField]
		public string lid { get; set; }

		public WeaponType type;
		public float stars;
		public InternedString upgrade_template_id;

		/// <summary>
		/// The power evolution adds; above zero marks a weapon that is evolved as it stands.
		/// </summary>
		public long evolvePower;

		public float fire_rate;
		public string shot_effect_prefab;
		public string shell_case_sound_id;

		// How the weapon fires, hits and looks in the player's hands.
		public string icon_hud;
		public string hud_scope;
		public string prefab_slider;
		public string prefab_silencer;
		public string shoot_sound_id;
		public string silenced_shoot_sound_id;
		public string reload_sound_id;
		public FireType fire_type;
		public int clip_size;
		public int bullets_per_shot;
		public int bullets_in_burst;
		public float reload_time;
		public float bullet_speed;
		public bool silenced;
		public bool have_scope;
		public float damage_value;
		public float damage_delta;
		public float human_multiplier;
		public float turrets_multiplier;
		public float explosives_multiplier;
		public bool is_stun;
		public float headshot_damage_multiplier;
		public float crit_chance;
		public float crit_damage_multiplier;
		public float crit_cooldown;
		public float overheat_time;
		public float cooling_time;
		public float dispersion_hip;
		public float max_dispersion_hip;
		public float dispersion_zoom;
		public float max_dispersion_zoom;
		public float crosshair_wander;
		public float zooming_fov;
		public float zooming_fov_max;
		public float fake_zooming_fov_min_multiplier;
		public float fake_zooming_fov_max_multiplier;
		public float timeBeforeReloadOnScope;
		public float delay_before_start_shooting;
		public float charges_per_second;
		public int max_charges;

		public float robot_shield_damage;
		public float robot_shield_critical_chance;
		public float robot_shield_critical_damage;
		public float robot_shield_distortion;
		public float robot_shield_bleed_through;

		public PlayerWeaponTypeRef typeRef { get; private set; }

		public WeaponType Get_type()
		{
			return GetOverrideOrDefault(nameof(type), type);
		}

		public float Get_fire_rate()
		{
			return GetOverrideOrDefault(nameof(fire_rate), fire_rate);
		}

		public string Get_shell_case_sound_id()
		{
			return GetOverrideOrDefault(nameof(shell_case_sound_id), shell_case_sound_id);
		}

		/// <summary>
		/// The weapon's own value of a robot-shield parameter once evolved; zero when not evolved,
		/// and for a parameter that is not a robot-shield one.
		/// </summary>
		public float GetBaseRobotParameterValue(UpgradeType parameter, bool evolved)
		{
			if (!evolved)
			{
				return 0f;
			}

			switch (parameter)
			{
				case UpgradeType.weapon_parameter_robot_shield_damage:
					return robot_shield_damage;
				case UpgradeType.weapon_parameter_robot_shield_critical_chance:
					return robot_shield_critical_chance;
				case UpgradeType.weapon_parameter_robot_shield_critical_damage:
					return robot_shield_critical_damage;
				case UpgradeType.weapon_parameter_robot_shield_distortion:
					return robot_shield_distortion;
				case UpgradeType.weapon_parameter_robot_shield_bleed_through:
					return robot_shield_bleed_through;
				default:
					return 0f;
			}
		}

		/// <summary>
		/// The weapon's power with the upgrades it holds: its own power plus what each adds.
		/// </summary>
		public long GetPlayerWeaponPower(IEnumerable<UpgradeRef> upgrades)
		{
			long result = power;
			foreach (var upgrade in upgrades)
			{
				result += upgrade.power;
			}
			return result;
		}

		/// <summary>
		/// The weapon's evolve power with the upgrades it holds: evolvePower once one of them is
		/// an evolution tier, otherwise zero.
		/// </summary>
		public long GetPlayerWeaponEvolvePower(IEnumerable<UpgradeRef> upgrades)
		{
			foreach (var upgrade in upgrades)
			{
				if (upgrade.parameter_id == UpgradeType.weapon_parameter_evolution_tier)
				{
					return evolvePower;
				}
			}
			return 0;
		}

		/// <summary>
		/// Links the weapon type record whose weapon_type is the weapon's type; null when none is.
		/// </summary>
		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			var weaponType = Get_type();
			typeRef = iReference.GetAll<PlayerWeaponTypeRef>().Find(t => t.weapon_type == weaponType);
		}
	}
}
