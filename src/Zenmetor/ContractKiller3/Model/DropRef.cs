/*
 * Holds one drop entry whose fields can be overridden per id through the reference, and resolves
 * the store item it grants.
 */
using Zenmetor.StringInterning;
namespace Zenmetor.ContractKiller3.Model
{
	public class DropRef : EntityRef, IOverridableRef
	{
		public string dropGroup;
		public string dropSubGroup;
		public InternedString storeItemId;
		public float weight;
		public float priority;
		public bool enabled;

		public string Get_dropGroup()
		{
			return GetOverrideOrDefault(nameof(dropGroup), dropGroup);
		}

		public string Get_dropSubGroup()
		{
			return GetOverrideOrDefault(nameof(dropSubGroup), dropSubGroup);
		}

		public InternedString Get_storeItemId()
		{
			return GetOverrideOrDefault(nameof(storeItemId), storeItemId);
		}
		public float Get_weight()
		{
			return GetOverrideOrDefault(nameof(weight), weight);
		}
		public float Get_priority()
		{
			return GetOverrideOrDefault(nameof(priority), priority);
		}
		public bool Get_enabled()
		{
			return GetOverrideOrDefault(nameof(enabled), enabled);
		}
		public const string EMPTY_DROP_STRING = "none";
		/// <summary>
		/// Set only by Refresh, so it is null before the first call and ignores override changes
		/// until Refresh runs again.
		/// </summary>
		public StoreItemRef storeItem { get; private set; }

		public void Refresh()
		{
			var storeItemId = Get_storeItemId();
			// Uses the possibly overridden id. An empty id, or "none" in any letter case such as
			// "None", leaves storeItem null, meaning no item.
			if (InternedString.IsNullOrEmpty(storeItemId) || storeItemId.ToLower() == EMPTY_DROP_STRING)
			{
				storeItem = null;
			}
			else
			{
				storeItem = reference.Get<StoreItemRef>(storeItemId);
			}
		}
	}

}
