namespace Zenmetor.Destructible
{
	/// <summary>
	/// A hit's damage: its amount, the multipliers by target kind, the damage to cover, and whether
	/// it stuns or is critical.
	/// </summary>
	public class DamageDescription
	{
		/// <summary>
		/// Damage to a robot's shield.
		/// </summary>
		public class RobotShieldDesc
		{
			public float damage;
			public float bleedThrough;
			public bool isCritical;
			public float distortion;
		}

		public float damage;
		public float human_multiplier;
		public float turrets_multiplier;
		public float explosives_multiplier;
		public float cover_damage;
		public bool stun;
		public bool critical;
		public RobotShieldDesc robot_shield_desc;

		public DamageDescription(float damage, float human_multiplier, float turrets_multiplier, float explosives_multiplier,
		                         float cover_damage, bool stun, bool critical, RobotShieldDesc robot_shield_desc)
		{
			this.damage = damage;
			this.human_multiplier = human_multiplier;
			this.turrets_multiplier = turrets_multiplier;
			this.explosives_multiplier = explosives_multiplier;
			this.cover_damage = cover_damage;
			this.stun = stun;
			this.critical = critical;
			this.robot_shield_desc = robot_shield_desc;
		}
	}
}
