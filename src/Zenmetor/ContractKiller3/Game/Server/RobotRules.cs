using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The robots' evolves: a robot the player has (in the inventory's robots) evolves a step at a
	/// time through its catalogue steps, each paid for.
	/// </summary>
	public class RobotRules
	{
		private readonly PlayRules _rules;

		public RobotRules(PlayRules rules)
		{
			_rules = rules;
		}

		public bool CanBeEvolved(string robotId)
		{
			return GetCurEvolveRef(robotId) != null;
		}

		/// <summary>
		/// The step the robot takes next; null for a robot not held or past its last step.
		/// </summary>
		public RobotEvolveRef GetCurEvolveRef(string robotId)
		{
			var robot = _rules.reference.Find<RobotRef>(robotId);
			if (robot == null || !_rules.gameState.Inventory.robots.ContainsKey(robotId))
				return null;
			int level = _rules.gameState.Inventory.GetRobotLevel(robotId);
			return level < robot.robotEvolves.Count ? robot.robotEvolves[level] : null;
		}

		/// <summary>
		/// The evolve level of each robot the player has, by robot id.
		/// </summary>
		public Dictionary<string, int> GetEquippedRobotsLevels()
		{
			return new Dictionary<string, int>(_rules.gameState.Inventory.robots);
		}

		public void Evolve(string robotId, string currency, long price, bool withConversion, DateTime now)
		{
			if (!CanBeEvolved(robotId))
				throw new InvalidOperationException("Robot " + robotId + " cannot evolve");
			_rules.ConsumeCurrency(currency, price, withConversion);
			_rules.gameState.Inventory.robots[robotId] = _rules.gameState.Inventory.GetRobotLevel(robotId) + 1;
		}
	}
}
