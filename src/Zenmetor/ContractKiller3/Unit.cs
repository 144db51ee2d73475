namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A unit in a mission: an enemy or a turret, an actor with its destructible.
	/// </summary>
	public class Unit : Zenmetor.Actor.DestructibleActor
	{
	}
}
