using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// The extra reward of an IAP: the item pack (ItemPackRef id) given with it.
	/// </summary>
	public class IAPRewardRef : EntityRef
	{
		public InternedString pack_id;
	}
}
