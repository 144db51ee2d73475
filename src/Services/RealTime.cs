/*
 * Each Update measures the real time since the previous Update and publishes the current real time
 * to shaders as the global _RealTime.
 */
using UnityEngine;

namespace Services
{
	public class RealTime : Service
	{
		private float _lastUpdateTime;
		private int _realtimeShaderParameterId;

		public float Delta { get; private set; }
		public float SinceStartup { get { return _lastUpdateTime; } }

		public RealTime()
		{
		}

		public override void StartUp()
		{
			base.StartUp();
			_realtimeShaderParameterId = Shader.PropertyToID("_RealTime");
		}

		public override void Update()
		{
			base.Update();
			
			var timeSinceStartup = Time.realtimeSinceStartup;
			// On the first Update, _lastUpdateTime is still 0, so Delta equals the whole time
			// since startup.
			Delta = timeSinceStartup - _lastUpdateTime;
			_lastUpdateTime = timeSinceStartup;
			Shader.SetGlobalFloat(_realtimeShaderParameterId, timeSinceStartup);
		}
	}
}
