using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// A blast's damage, with the point it went off at.
	/// </summary>
	public class ExplosiveDamageDescription : DamageDescription
	{
		public Vector3 center;

		public ExplosiveDamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
		                                  float cover_damage, bool stun, Vector3 center, RobotShieldDesc robot_shield_desc)
			: base(damage, human_multiplier, turrets_multiplier, explosives_multiplier, cover_damage, stun, false, robot_shield_desc)
		{
			this.center = center;
		}
	}
}
