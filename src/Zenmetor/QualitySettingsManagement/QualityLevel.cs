namespace Zenmetor.QualitySettingsManagement
{
	/// <summary>
	/// The settings of one graphics quality level.
	/// </summary>
	public class QualityLevel
	{
		public bool disableRuntimeAnalytics;
	}
}
