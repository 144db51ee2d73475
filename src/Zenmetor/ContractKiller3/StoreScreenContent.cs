using System;
using System.Collections.Generic;
using DLC;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// A store panel for an item the player buys, equips or crafts (currentStoreItem).
	/// It builds a buy button for each of the item's prices, offers a redirect to where the
	/// item's parts are found, and calls the panel's own steps on refresh, activation and the
	/// button taps (OnEquip, OnCraft).
	/// </summary>
	public abstract class StoreScreenContent : StoreScreenContentAbstract
	{
		private const string BUY_BUTTON_PATH = "GUI/Menu/Prefabs/StoreBuyButton";

		protected StoreItemRef currentStoreItem;
		protected readonly List<StoreBuyButton> _buyButtons = new List<StoreBuyButton>();

		/// <summary>
		/// The player's level and clan level (0 outside a clan) when last refreshed.
		/// </summary>
		protected int _level;
		protected int _clanLevel;

		private Action _onRefreshInvoked;

		protected virtual void Awake()
		{
		}

		public override bool IsActive()
		{
			return gameObject.activeSelf;
		}

		/// <summary>
		/// Leaves the item shown before for the new one.
		/// </summary>
		public override void Init(StoreItemRef item, Status status, Action onRefreshInvoked, Action<StoreItemRef> onReopenInvoked)
		{
			Clear(item);
			currentStoreItem = item;
			_onRefreshInvoked = onRefreshInvoked;
		}

		public override void SetSCBuyOverride(Action scBuyOverride)
		{
		}

		public override void SetCraftOverride(Action<StoreScreenContent> craftOverride)
		{
		}

		public override void SetEquipOverride(Action<StoreScreenContent> equipOverride)
		{
		}

		public override void Refresh()
		{
			UpdateLevels();
			OnRefresh();
		}

		public override void Activate()
		{
			gameObject.SetActive(true);
			UpdateLevels();
			OnActivate();
		}

		public override void Deactivate()
		{
			if (gameObject.activeSelf)
				OnDeactivate();
			gameObject.SetActive(false);
		}

		protected virtual void OnRefresh()
		{
		}

		/// <summary>
		/// These panels show the regular currencies.
		/// </summary>
		protected virtual void OnActivate()
		{
			GameMessenger.Get<MessageCurrencyMode>().Send(MessageCurrencyMode.Mode.Regular);
		}

		protected virtual void OnDeactivate()
		{
		}

		protected virtual void Clear(StoreItemRef nextItem)
		{
			HideBuyButtons();
		}

		protected virtual Transform GetBuyButtonPosition()
		{
			return transform;
		}

		protected virtual void OnBuy(string currency, long price)
		{
		}

		protected virtual void OnEquipPressed()
		{
		}

		protected virtual void OnCraftPressed()
		{
		}

		protected void OnRefreshInvoked()
		{
			_onRefreshInvoked.InvokeEvent();
		}

		public void OnEquip()
		{
			OnEquipPressed();
		}

		public void OnCraft()
		{
			OnCraftPressed();
		}

		/// <summary>
		/// A button for the main price and one for the secondary price when there is one.
		/// </summary>
		protected void GenerateBuyButtons()
		{
			HideBuyButtons();
			AddBuyButton(currentStoreItem.GetMainPriceCurrency(), currentStoreItem.GetMainPrice());
			if (!string.IsNullOrEmpty(currentStoreItem.GetSecondaryPriceCurrency()))
				AddBuyButton(currentStoreItem.GetSecondaryPriceCurrency(), currentStoreItem.GetSecondaryPrice());
		}

		private void AddBuyButton(string currency, long price)
		{
			GameObject go = Utils.LoadAndInstantiate(BUY_BUTTON_PATH);
			go.PlaceUnderAndApplyLayer(GetBuyButtonPosition());
			StoreBuyButton button = go.GetComponent<StoreBuyButton>();
			button.InitRegular(Env.play.reference.Get<CurrencyRef>(currency), price, (c, p) => OnBuy(c.id, p));
			_buyButtons.Add(button);
		}

		protected virtual void HideBuyButtons()
		{
			foreach (StoreBuyButton button in _buyButtons)
				Destroy(button.gameObject);
			_buyButtons.Clear();
		}

		protected static void SetButtonEnabled(GameObject button, bool enabled)
		{
			UIUtil.SetEnableUIButtons(enabled, button);
		}

		/// <summary>
		/// Where the item's parts are found: the campaign, for an item that sends there; false
		/// with no label and no action otherwise.
		/// </summary>
		protected bool GetRedirectInfo(StoreItemRef item, out string label, out Action redirect)
		{
			if (item.Get_redirect_enabled())
			{
				label = Strings.GetString("LID_ROBOT_GET_PARTS");
				redirect = () => ScreensManager.Instance.SwitchTo<PVECampaignScreen>();
				return true;
			}
			label = string.Empty;
			redirect = null;
			return false;
		}

		/// <summary>
		/// Whether the content pack of the item is on the device.
		/// </summary>
		protected bool IsBundleContentAvailable()
		{
			var packRef = currentStoreItem.item as IPackRef;
			var packs = new List<InternedString>();
			if (packRef != null && !InternedString.IsNullOrEmpty(packRef.pack_id))
				packs.Add(packRef.pack_id);
			return DLCDownloadManager.GetPacksStatus(packs) == AssetBundlePack.Status.Ready;
		}

		private void UpdateLevels()
		{
			_level = Env.play.rules.GetPlayerLevel();
			_clanLevel = Env.clan.rules.IsInClan() ? Env.clan.rules.FindClanLevelByXp(Env.clan.rules.state.exp, 1).level : 0;
		}
	}
}
