using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// The store's side of the player's state: what it hands the player goes in through the rules.
	/// </summary>
	public class Store : Service
	{
		public bool AddStoreItem(StoreItemRef item, EventSource eventSource)
		{
			return Env.play.rules.AddStoreItem(item, false, true, eventSource, null);
		}

		/// <summary>
		/// Whether the item may go into the inventory: one that adds up, or one not held yet.
		/// The second id is the item an upgrade is for; empty for any other.
		/// </summary>
		public bool CanBeAdded(string itemId, string upgradableItemId)
		{
			EntityRef item = Env.play.reference.Find<EntityRef>(itemId);
			return item is CurrencyRef || item is TrapRef || item is ICountableRef || item is IAlwaysAddableRef
				|| !Env.play.rules.gameState.Inventory.HasItem(itemId);
		}

		/// <summary>
		/// Whether the store still sells the item to the player: false once bought, for an item
		/// held only once.
		/// </summary>
		public bool IsItemAvailable(StoreItemRef item)
		{
			return item.item != null && CanBeAdded(item.item.id, string.Empty);
		}

		/// <summary>
		/// An item with a recipe that the player does not hold yet.
		/// </summary>
		public bool CanBeCrafted(StoreItemRef item)
		{
			return item.craftRecipe != null && CanBeAdded(item.item.id, string.Empty);
		}

		public bool IsEnoughIngredients(CraftRecipeRef recipe)
		{
			foreach (var ingredient in recipe.GetIngredients())
			{
				if (Env.play.rules.gameState.Inventory.GetCount(ingredient.Key) < ingredient.Value)
					return false;
			}
			return true;
		}

		/// <summary>
		/// A body skin held can be worn.
		/// </summary>
		public bool CanItemBeEquipped(string itemId, int inventoryIndex)
		{
			return Env.play.reference.Find<PlayerBodySkinRef>(itemId) != null && Env.play.rules.gameState.Inventory.HasBodySkin(itemId);
		}
	}
}
