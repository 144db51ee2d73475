/*
 * Scans the renderers found under a root GameObject and sets a local flag when any of them has a
 * null shared-material slot.
 */
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public static class StaticBatchChecker 
	{
		public static void Check(GameObject root)
		{
			bool hasFaults = false;
			
			Renderer[] renderers = root.GetComponentsInChildren<Renderer>();
			
			foreach (Renderer renderer in renderers)
			{
				foreach(Material m in renderer.sharedMaterials)
				{
					// A single null slot on any renderer sets the flag, and later non-null slots
					// never clear it.
					if(m == null)
						hasFaults = true;
				}
			}
			
			if(hasFaults)
			{
			}
		}
		
	}
}
