using System;
using UnityEngine;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	/// <summary>
	/// Play's store part: buying with the bank as the way out, wearing and crafting, the levels an
	/// item is sold from, the what's-new badge and the walled-garden bots' names.
	/// </summary>
	public partial class Play
	{
		/// <summary>
		/// True while the catalogue's "whats_new_version" has not been seen (kept in PlayerPrefs
		/// "whats_new_seen").
		/// </summary>
		public bool IsWhatsNewHasBadge()
		{
			string version = reference.GetCommonValue<string>("whats_new_version", null);
			return !string.IsNullOrEmpty(version) && PlayerPrefs.GetString("whats_new_seen", string.Empty) != version;
		}

		/// <summary>
		/// The walled-garden bot's name: the first of its names; its id when it has none.
		/// </summary>
		public string GetPVPWalledGardenBotName(PVPWalledGardenBotRef botRef)
		{
			return botRef.names != null && botRef.names.Count > 0 ? botRef.names[0] : (string)botRef.id;
		}

		/// <summary>
		/// Buys through buy when the player has the price, or, with conversion allowed, can make
		/// it up from the conversion currency; otherwise the bank opens.
		/// </summary>
		public void TryToBuy(StoreItemRef item, string currency, long price, bool allowConversion, Action<StoreItemRef, string, long, bool> buy)
		{
			var now = Env.serverTime.UtcNow;
			var coeffs = GetTierCoeffForItem(item);
			if (rules.CanBuyItem(item.id, item.item.id, item.item.id, currency, price, false, now, coeffs))
				buy(item, currency, price, false);
			else if (allowConversion && rules.CanBuyItem(item.id, item.item.id, item.item.id, currency, price, true, now, coeffs))
				buy(item, currency, price, true);
			else
				TopBoard.OpenBank();
		}

		/// <summary>
		/// Wears the body skin, then tells the server.
		/// </summary>
		public void EquipItem(string itemId, int inventoryIndex)
		{
			rules.EquipItem(itemId);
			Env.cgs.SendCmd_equipItem(new Cmd_equipItem.Request.Parameters { itemId = itemId, inventoryIndex = inventoryIndex }, null);
		}

		/// <summary>
		/// Makes the store item from its recipe's parts, which are used up, then tells the server.
		/// </summary>
		public void CraftItem(StoreItemRef item)
		{
			rules.CraftItem(item);
			Env.cgs.SendCmd_craftItem(new Cmd_craftItem.Request.Parameters { storeItemId = item.id }, null);
		}

		/// <summary>
		/// The player level and the clan level from which the store item is sold.
		/// </summary>
		public static int GetUnlockLevel(StoreItemRef item)
		{
			return item.GetLevelLock();
		}

		public static int GetUnlockClanLevel(StoreItemRef item)
		{
			return item.GetRequiredClanLevel();
		}
	}
}
