using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Localised texts made from game values.
	/// </summary>
	public static class LocalizationHelper
	{
		/// <summary>
		/// The result line of a won mission for its objective: "LID_RESULT_" and the objective's
		/// name in capitals, e.g. LID_RESULT_KILLALL.
		/// </summary>
		public static string ToLocalizedStringResultMessage(ObjectiveType objective)
		{
			return Strings.GetString("LID_RESULT_" + objective.ToString().ToUpperInvariant());
		}

		/// <summary>
		/// The result line of a lost mission: "LID_RESULT_FAILED_" and the objective's name.
		/// </summary>
		public static string ToLocalizedStringResultFailedMessage(ObjectiveType objective)
		{
			return Strings.GetString("LID_RESULT_FAILED_" + objective.ToString().ToUpperInvariant());
		}
	}
}
