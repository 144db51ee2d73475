/*
 * Each Get_ accessor passes the field's name and its loaded value to the inherited
 * GetOverrideOrDefault and returns what comes back. platform, is_durable, the two localizable
 * names and visible_categories have no accessor, so reading them gives only the loaded value.
 */
using System.Collections.Generic;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// A real-money pack sold on one platform's store; most fields have a Get_ accessor that
	/// applies remote overrides.
	/// </summary>
	public class IAPRef : EntityRef
	{
		public string product_id;
		public PlatformType platform;
		public InternedString store_item_id;
		public float default_price;
		public bool is_durable;
		[LocalizableField]
		public string lid_iap_name;
		[LocalizableField]
		public string lid_iap_short_name;
		public string most_popular_text_lid;
		public float sale_ratio;
		public float bonus_percent;
		public bool hidden_if_donator;
		public List<string> visible_categories;

		/// <summary>
		/// The key is nameof(product_id), as in every accessor below, so renaming a field also
		/// renames the override key it answers to.
		/// </summary>
		public string Get_product_id()
		{
			return GetOverrideOrDefault(nameof(product_id), product_id);
		}

		public InternedString Get_store_item_id()
		{
			return GetOverrideOrDefault(nameof(store_item_id), store_item_id);
		}

		public float Get_default_price()
		{
			return GetOverrideOrDefault(nameof(default_price), default_price);
		}

		public string Get_most_popular_text_lid()
		{
			return GetOverrideOrDefault(nameof(most_popular_text_lid), most_popular_text_lid);
		}

		public float Get_sale_ratio()
		{
			return GetOverrideOrDefault(nameof(sale_ratio), sale_ratio);
		}

		public float Get_bonus_percent()
		{
			return GetOverrideOrDefault(nameof(bonus_percent), bonus_percent);
		}

		public bool Get_hidden_if_donator()
		{
			return GetOverrideOrDefault(nameof(hidden_if_donator), hidden_if_donator);
		}
	}
}
