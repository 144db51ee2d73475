namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// One evolution step of a robot.
	/// </summary>
	public class RobotEvolveRef : EntityRef
	{
	}
}
