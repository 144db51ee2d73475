using System;

namespace Zenmetor.ContractKiller3.Model
{
	public static class CountableItem
	{
		/// <summary>
		/// The countable's type by its item id; null for an id that names none.
		/// </summary>
		public static CountableItemType? fromString(string id)
		{
			CountableItemType type;
			if (Enum.TryParse(id, out type) && Enum.IsDefined(typeof(CountableItemType), type))
				return type;
			return null;
		}
	}
}
