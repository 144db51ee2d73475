namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// A support drone someone holds, with the experience it has.
	/// </summary>
	public class SupportDroneData64
	{
		public string Id;
		public long Xp;
	}
}
