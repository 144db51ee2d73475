// Part of the game's server stand-in: the robot commands of the player's account.

using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.PlayerAccounts
{
	/// <summary>
	/// Puts a robot in a slot.
	/// </summary>
	public class EquipRobotCmdParams
	{
		public string robotId;
		public string slotId;
	}

	public class EquipRobotCmdResponse : CmdResponse
	{
		public string robotId;
		public string slotId;
	}

	public class Cmd_equipRobot : Cmd<EquipRobotCmdParams, EquipRobotCmdResponse>
	{
	}
}

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Raises a robot to its next evolve, for the price given.
	/// </summary>
	public class EvolveRobotCmdParams
	{
		public string robotId;
		public string currency;
		public bool conversion;
		public long price;
	}

	public class EvolveRobotCmdResponse : CmdResponse
	{
		public string robotId;
	}

	public class Cmd_evolveRobot : Cmd<EvolveRobotCmdParams, EvolveRobotCmdResponse>
	{
	}
}
