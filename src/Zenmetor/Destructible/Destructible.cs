using System;
using UnityEngine;
using Zenmetor.Actor;
using Zenmetor.ContractKiller3;

namespace Zenmetor.Destructible
{
	/// <summary>
	/// Something that takes damage: each hit's damage is taken from its health (a turret takes the
	/// hit's turrets_multiplier of it). A robot's shield (RobotShieldMax above zero) takes a hit's
	/// shield damage first and keeps the body from harm while it holds; each change of it is told
	/// through MessageUnitShieldChanged for the actor the destructible belongs to.
	/// </summary>
	public class Destructible : MonoBehaviour
	{
		public float health;
		public float RobotShieldMax;
		public float RobotShieldCur;
		public bool isTurret;

		/// <summary>
		/// Raised once, by the first hit that leaves the health at 0 or below.
		/// </summary>
		public event Action<Destructible> Destroyed;

		public bool IsDestroyed { get; private set; }

		public bool HasRobotShield
		{
			get { return RobotShieldMax > 0; }
		}

		public void ReceiveDamage(object source, DamageDescription damage)
		{
			ReceiveDamage(source, damage, this);
		}

		public DamageResult ReceiveDamage(object source, DamageDescription damage, Component hitPart)
		{
			if (HasRobotShield && RobotShieldCur > 0)
			{
				if (damage.robot_shield_desc == null)
					return DamageResult.None;
				float before = RobotShieldCur;
				RobotShieldCur = Mathf.Max(0, RobotShieldCur - damage.robot_shield_desc.damage);
				var actor = GetComponent<DestructibleActor>();
				if (actor != null)
					GameMessenger.Get<MessageUnitShieldChanged>().Send(actor, RobotShieldCur - before);
				return DamageResult.Damaged;
			}

			health -= isTurret ? damage.damage * damage.turrets_multiplier : damage.damage;
			if (health > 0)
				return DamageResult.Damaged;
			if (!IsDestroyed)
			{
				IsDestroyed = true;
				Destroyed.InvokeEvent(this);
			}
			return DamageResult.Destroyed;
		}
	}
}
