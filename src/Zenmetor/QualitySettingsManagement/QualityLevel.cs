namespace Zenmetor.QualitySettingsManagement
{
	/// <summary>
	/// The settings of one graphics quality level.
	/// </summary>
	public class QualityLevel
	{
		public bool disableRuntimeAnalytics;

		/// <summary>
		/// The chance that a hit shows its effect.
		/// </summary>
		public float envHitEffectPlayProbability = 1f;
	}
}
