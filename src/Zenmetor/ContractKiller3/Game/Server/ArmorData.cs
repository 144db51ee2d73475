namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// An armor held: the damage it has taken so far.
	/// </summary>
	public class ArmorData
	{
		public float SufferedDamage;
	}
}
