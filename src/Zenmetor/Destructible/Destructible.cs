using UnityEngine;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// Something that takes damage: each hit's damage is taken from its health.
	/// </summary>
	public class Destructible : MonoBehaviour
	{
		public float health;

		public void ReceiveDamage(object source, DamageDescription damage)
		{
			health -= damage.damage;
		}
	}
}
