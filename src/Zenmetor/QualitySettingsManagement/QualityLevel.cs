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
		/// Whether the UI cache is cleared before a level loads, to free its memory.
		/// </summary>
		public bool cleanOnLevelLoad;

		/// <summary>
		/// The chance that a hit shows its effect.
		/// </summary>
		public float envHitEffectPlayProbability = 1f;

		/// <summary>
		/// How much of the UI animates; 0 turns the entry animations off.
		/// </summary>
		public int uiAnimationsLod = 1;
	}
}
