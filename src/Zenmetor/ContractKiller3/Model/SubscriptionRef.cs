using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A subscription sold for one period; the subscriptions of a group are the periods of the
	/// same offer. iap_ref is the IAP named by iap_id, linked at cache time (null without one).
	/// </summary>
	public class SubscriptionRef : StoreItemRef
	{
		/// <summary>
		/// One benefit the subscription gives, as the bank shows it.
		/// </summary>
		public class Benefit
		{
			[LocalizableField]
			public string lid_bank;
		}

		public int group_index;

		[LocalizableField]
		public string lid_period_short;

		public List<Benefit> benefits = new List<Benefit>();

		public IAPRef iap_ref { get; private set; }

		/// <summary>
		/// The sort key of the subscriptions of a group: their store order, lowest first.
		/// </summary>
		public static int OrderAccending(SubscriptionRef subscription)
		{
			return subscription.Get_order();
		}

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			var iapId = Get_iap_id();
			iap_ref = string.IsNullOrEmpty(iapId) ? null : iReference.Get<IAPRef>(iapId);
		}
	}
}
