namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// How a sentry gun turns and fires; times are in seconds, bursts and pauses last a random
	/// time between their min and max.
	/// </summary>
	public class SentryGunTemplateRef : DefensiveUnitTemplateRef
	{
		public float rotation_time;
		public float spinup_time;
		public float shooting_duration_min;
		public float shooting_duration_max;
		public float shooting_interval_min;
		public float shooting_interval_max;

		/// <summary>
		/// Shots per second.
		/// </summary>
		public double fire_rate;

		public bool is_stun;
		public float full_dmg_radius;
		public float reduced_dmg_radius;
		public string shoot_sound_id;
		public string reload_sound_id;
	}
}
