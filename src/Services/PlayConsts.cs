/*
 * Reads tuning values once, at construction, from the reference's common values and exposes them
 * as read-only properties. Each float is read with a default value passed alongside its key. The
 * immortality curve comes from a typed Get lookup instead.
 */
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class PlayConsts
	{
		#region Properties
		/// <summary>
		/// Максимальное смещение при установке щита
		/// </summary>
		public float robotShieldMaxDistortion { get; private set; }

		/// <summary>
		/// Направленность сдвига
		/// </summary>
		public float robotShieldDistortionCoefN { get; private set; }

		/// <summary>
		/// Направленность сдвига
		/// </summary>
		public float robotShieldDistortionCoefT { get; private set; }

		/// <summary>
		/// Дроны перемешиваются на этот коэффициент
		/// </summary>
		public float pvpBotDroneShuffleCoeff { get; private set; }

		public CurveRef robotImmortalityCurveRef { get; private set; }

		#endregion

		public PlayConsts(IReference reference)
		{
			// For example, the shield distortion uses 1.0 and the drone shuffle uses 0.3 as the
			// default passed with their keys.
			robotShieldMaxDistortion = reference.GetCommonValue("robot_shield_max_distortion", 1.0f);
			robotShieldDistortionCoefN = reference.GetCommonValue("robot_shield_distortion_coef_n", 0.5f);
			robotShieldDistortionCoefT = reference.GetCommonValue("robot_shield_distortion_coef_t", 1.0f);
			pvpBotDroneShuffleCoeff = reference.GetCommonValue("pvp_bot_drone_shuffle_coeff", 0.3f);
			robotImmortalityCurveRef = reference.Get<CurveRef>("immortality_robot_effect_curve");

		}
	}
}
