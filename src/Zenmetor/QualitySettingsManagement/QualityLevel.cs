namespace Zenmetor.QualitySettingsManagement
{
	/// <summary>
	/// The settings of one graphics quality level.
	/// </summary>
	public class QualityLevel
	{
		public bool disableRuntimeAnalytics;

		/// <summary>
		/// A low-end device's level: the endless mode's unique rooms are left out.
		/// </summary>
		public bool simplifiedGameplayEnvironment;

		/// <summary>
		/// Whether enemies of one type may look different.
		/// </summary>
		public bool AIDifferentAppearances = true;

		/// <summary>
		/// The chance that a hit shows its effect.
		/// </summary>
		public float envHitEffectPlayProbability = 1f;
	}
}
