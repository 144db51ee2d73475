/*
 * The shot's direction, hit point and impact-force factor are added to a DamageDescription as
 * public fields that can still change after construction. The shorter constructor forwards to the
 * full one with cover_damage set to 0f and everything else unchanged.
 */
using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// A bullet's damage, with the direction it came from and where it hit.
	/// </summary>
	public class ProjectileDamageDescription : DamageDescription
	{
		public Vector3 direction;
		public Vector3 hitPoint;
		public float impactForceFactor;

		/// <summary>
		/// Eight values go unchanged to the base constructor, with robot_shield_desc last; only
		/// direction, hitPoint and impactForceFactor are kept here.
		/// </summary>
		public ProjectileDamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
		                                   float cover_damage, bool stun, bool critical, Vector3 direction, Vector3 hitPoint,
		                                   float impactForceFactor, RobotShieldDesc robot_shield_desc)
			: base(damage, human_multiplier, turrets_multiplier, explosives_multiplier, cover_damage, stun, critical, robot_shield_desc)
		{
			this.direction = direction;
			this.hitPoint = hitPoint;
			this.impactForceFactor = impactForceFactor;
		}

		/// <summary>
		/// A bullet that does no damage to cover.
		/// </summary>
		public ProjectileDamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
		                                   bool stun, bool critical, Vector3 direction, Vector3 hitPoint,
		                                   float impactForceFactor, RobotShieldDesc robot_shield_desc)
			: this(damage, human_multiplier, turrets_multiplier, explosives_multiplier, 0f, stun, critical, direction, hitPoint, impactForceFactor, robot_shield_desc)
		{
		}
	}
}
