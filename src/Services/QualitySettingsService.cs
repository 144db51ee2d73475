/*
 * Loads the quality settings prefab at startup and keeps its GraphicsQuality component alive
 * across scene loads.
 */
using Zenmetor.ContractKiller3;
using UnityEngine;

namespace Services
{
	public class QualitySettingsService : Service
	{
		public GraphicsQuality Quality { get; private set; }

		public override void StartUp()
		{
			base.StartUp();
			Quality = Utils.LoadAndInstantiate("Utils/Prefabs/QualitySettings").GetComponent<GraphicsQuality>();
			UnityEngine.Object.DontDestroyOnLoad(Quality);
		}

		public override void ShutDown()
		{
			base.ShutDown();
		}
	}
}
