using UnityEngine;

namespace Zenmetor.Actor
{
	/// <summary>
	/// An actor of the mission that can be destroyed: a unit with its destructible.
	/// </summary>
	public class DestructibleActor : MonoBehaviour
	{
		public Zenmetor.Destructible.Destructible destructible;
	}
}
