using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A weapon for the support drone; each owned copy is levelled up by fusing other items into
	/// it.
	/// </summary>
	public class SupportDroneWeaponRef : EntityRef, IFusedItemRef, IPackRef
	{
		public DroneWeaponType weapon_type;

		public InternedString pack_id { get; set; }
	}
}
