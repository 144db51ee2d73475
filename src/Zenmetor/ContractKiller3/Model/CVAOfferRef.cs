using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A rewarded video offer: the analytics milestone that records it (offers without one are
	/// not offered), the ad zones it plays from (one per environment, named in the zone id) and
	/// the item it rewards.
	/// </summary>
	public class CVAOfferRef : EntityRef
	{
		public string upsightMilestone;
		public List<string> adColonyZoneIds = new List<string>();
		public string rewardItemId;
	}
}
