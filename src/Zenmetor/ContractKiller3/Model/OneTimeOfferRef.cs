using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A store item offered once, tied to a mission (a weapon trial's offer, say).
	/// </summary>
	public class OneTimeOfferRef : EntityRef
	{
		public InternedString mission_id;
		public InternedString store_item_id;

		public InternedString Get_mission_id()
		{
			return GetOverrideOrDefault(nameof(mission_id), mission_id);
		}

		public InternedString Get_store_item_id()
		{
			return GetOverrideOrDefault(nameof(store_item_id), store_item_id);
		}
	}
}
