namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// One level of the support drone, with the drone's power at that level.
	/// </summary>
	public class SupportDroneLevelRef : EntityRef, ILevelRef
	{
		public int level { get; set; }

		public long power;
	}
}
