using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The zoom hint, at the mission's start, for a player holding a sniper rifle.
	/// </summary>
	public class ContextualTutorialStep_Zoom : ContextualTutorialStep
	{
		protected override string textId { get { return "LID_TUTORIAL_HINT_ZOOM"; } }

		protected override bool CanActivate(object param)
		{
			return HoldsWeaponOfType(WeaponType.Sniper);
		}
	}

	/// <summary>
	/// The tesla hint, at the mission's start, for a player holding an energy weapon.
	/// </summary>
	public class ContextualTutorialStep_Tesla : ContextualTutorialStep
	{
		protected override string textId { get { return "LID_TUTORIAL_HINT_TESLA"; } }

		protected override bool CanActivate(object param)
		{
			return HoldsWeaponOfType(WeaponType.Energy);
		}
	}

	/// <summary>
	/// The robot shields hint, at the mission's start, for a player who owns a robot.
	/// </summary>
	public class ContextualTutorialStep_RobotShields : ContextualTutorialStep
	{
		protected override string textId { get { return "LID_TUTORIAL_HINT_ROBOT_SHIELDS"; } }

		protected override bool CanActivate(object param)
		{
			return Env.play.rules.gameState.Inventory.robots.Count > 0;
		}
	}

	/// <summary>
	/// The grenade hint, when an enemy first fires at the player.
	/// </summary>
	public class ContextualTutorialStep_Grenade : ContextualTutorialStep, MessageEnemyShootToPlayer.ISubscriber
	{
		protected override string textId { get { return "LID_TUTORIAL_HINT_GRENADE"; } }

		protected override bool CanActivate(object param)
		{
			return true;
		}

		protected override void OnActivated(object param)
		{
			GameMessenger.Get<MessageEnemyShootToPlayer>().Subscribe(this);
		}

		protected override void OnStopped()
		{
			GameMessenger.Get<MessageEnemyShootToPlayer>().Unsubscribe(this);
		}

		public void OnEnemyShootToPlayer(Unit shooter)
		{
			ShowHint();
		}
	}

	/// <summary>
	/// The rocketeer hint, when a rocket shooter first takes aim.
	/// </summary>
	public class ContextualTutorialStep_Rocketeer : ContextualTutorialStep, MessageRocketeerAimingStarted.ISubscriber
	{
		protected override string textId { get { return "LID_TUTORIAL_HINT_ROCKETEER"; } }

		protected override bool CanActivate(object param)
		{
			return true;
		}

		protected override void OnActivated(object param)
		{
			GameMessenger.Get<MessageRocketeerAimingStarted>().Subscribe(this);
		}

		protected override void OnStopped()
		{
			GameMessenger.Get<MessageRocketeerAimingStarted>().Unsubscribe(this);
		}

		public void OnRocketeerAimingStarted(object rocketeer, UnityEngine.Vector3 target, bool isUnit)
		{
			ShowHint();
		}
	}

	/// <summary>
	/// The medkit hint, when an enemy's fire has taken the player (param: the player's
	/// destructible) below half the health they started the mission with.
	/// </summary>
	public class ContextualTutorialStep_Medkit : ContextualTutorialStep, MessageEnemyShootToPlayer.ISubscriber
	{
		private Zenmetor.Destructible.Destructible _player;
		private float _startHealth;

		protected override string textId { get { return "LID_TUTORIAL_HINT_MEDKIT"; } }

		protected override bool CanActivate(object param)
		{
			return param is Zenmetor.Destructible.Destructible;
		}

		protected override void OnActivated(object param)
		{
			_player = (Zenmetor.Destructible.Destructible)param;
			_startHealth = _player.health;
			GameMessenger.Get<MessageEnemyShootToPlayer>().Subscribe(this);
		}

		protected override void OnStopped()
		{
			GameMessenger.Get<MessageEnemyShootToPlayer>().Unsubscribe(this);
			_player = null;
		}

		public void OnEnemyShootToPlayer(Unit shooter)
		{
			if (_player.health < _startHealth / 2)
				ShowHint();
		}
	}
}
