/*
 * Rate limiter on Env.realTime.SinceStartup: DoEvery returns true at most once per interval and
 * restarts the interval.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3 
{
	public class DoRarely
	{
		/// <summary>
		/// MinValue makes the first DoEvery that has a clock return true.
		/// </summary>
		float _lastDoTime = float.MinValue;
		
		public DoRarely()
		{
		}
		
		public bool DoEvery(float seconds)
		{
			// Without a clock it returns false and keeps the old timestamp.
			if (Env.realTime != null)
			{
				float curTime = Env.realTime.SinceStartup;
				
				if (curTime - _lastDoTime >= seconds)
				{
					Reset();
					return true;
				}
			}
			
			return false;
		}
		
		public void Reset()
		{
			_lastDoTime = Env.realTime.SinceStartup;
		}
	}
}
