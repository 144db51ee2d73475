using UnityEngine;
using Zenmetor.QualitySettingsManagement;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The settings object of the graphics quality in use.
	/// </summary>
	public class GraphicsQuality : MonoBehaviour
	{
		public QualityLevel currentQuality = new QualityLevel();
	}
}
