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
