using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// A part that shots can hit (a body part, a turret's casing): its hits go to its destructible.
	/// </summary>
	public class Hitable : MonoBehaviour
	{
		public Destructible destructible;
	}
}
