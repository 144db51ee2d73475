namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// One level of the support drone, with the drone's power at that level.
	/// </summary>
	public class SupportDroneLevelRef : EntityRef, IUpgradableLevelRef
	{
		public int level { get; set; }

		/// <summary>
		/// The experience at which the drone reaches the level.
		/// </summary>
		public long xp_req { get; set; }

		public long power;
	}
}
