using System.Collections.Generic;
using UnityEngine;

namespace Zenmetor.ContractKiller3
{
	public class UnitDistanceComparer : IComparer<Unit>
    {
		private Vector3 _basePosition;

		public UnitDistanceComparer(Vector3 basePosition)
		{
			_basePosition = basePosition;
		}

		#region IComparer implementation
		public int Compare (Unit x, Unit y)
		{
			// Accessing transform on a null Unit throws.
			Vector3 d1 = x.transform.position - _basePosition;
			Vector3 d2 = y.transform.position - _basePosition;

			// Nearer units return 1, so they sort after farther ones, giving a farthest-first
			// order. Equal distances return 0.
			if(d1.sqrMagnitude < d2.sqrMagnitude)
				return 1;
			
			return d1.sqrMagnitude > d2.sqrMagnitude ? -1 : 0;
		}
		#endregion
    }
}
