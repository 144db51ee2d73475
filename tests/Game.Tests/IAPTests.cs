/*
 * Checks real-money purchases through Env.iaps and Env.play.PurchaseIAP on a booted game. The
 * flags on Billing (paid, purchaseFails, validationFails, products, unconfirmed) decide how the
 * store answers. The constructor clears Upsight and Env.androidreceipt before booting, then
 * records every Cmd queued from then on in _sent. Validations() picks out the three validation
 * command types, so tests can count server validations. Bundles() reads the client's large energy
 * refill count to check that a purchase is granted once or not at all.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;
using Zenmetor.Plugins.AInAppPurchase;
using ZenmetorUnity.Wrapper;

namespace Game.Tests
{
	/// <summary>Real-money purchases (Env.iaps) on the booted game; the billing stand-in pays only when a test says.</summary>
	public class IAPTests : EngineTest
	{
		/// <summary>
		/// The store product id that iap_energy_bundle maps to, as the validated product list and
		/// the receipts use it.
		/// </summary>
		private const string ENERGY_BUNDLE = "com.zenmetor.ck3.energy_bundle";
		private readonly List<Cmd> _sent = new List<Cmd>();

		public IAPTests()
		{
			Upsight.Reset();
			Env.androidreceipt.Clear();
			BootGame();
			Engine.RunFrames(2);
			// Subscribed only after boot, so commands queued during start-up are not counted.
			Env.netflow.CmdQueued += _sent.Add;
		}

		private static IAPRef Iap(string id) { return Env.play.reference.Get<IAPRef>(id); }
		private static int Bundles() { return Env.play.rules.gameState.Inventory.GetCount("energy_refill_large"); }
		private List<Cmd> Validations() { return _sent.Where(c => c is Cmd_IAPValidateGVS || c is Cmd_validateIAP || c is Cmd_IAPValidateGSS).ToList(); }

		[Fact]
		public void StartUp_ValidatesThePlatformsProductsWithTheirStorePrices()
		{
			// The validated products, in the order the store returned them.
			Assert.Equal(new[] { "com.zenmetor.ck3.vip_monthly", "com.zenmetor.ck3.vip_yearly", "com.zenmetor.ck3.gold_pack_large", "com.zenmetor.ck3.gold_pack_small",
				"com.zenmetor.ck3.gold_pack_hidden", "com.zenmetor.contractkiller3.gold_pack_1_free", "com.zenmetor.ck3.endless_unlock_1", "com.zenmetor.ck3.endless_unlock_2",
				"com.zenmetor.ck3.endless_unlock_3", "com.zenmetor.ck3.endless_unlock_4", ENERGY_BUNDLE }, Env.iaps.IAP.GetValidatedProducts().Select(p => p.productIdentifier));
			Assert.Equal("$1.99", Env.iaps.GetPriceOfIAP(Iap("iap_energy_bundle")));
			Assert.Equal(1.99, Env.iaps.GetPriceValueByProductId(ENERGY_BUNDLE), 3);
			Assert.Equal("USD", Env.iaps.GetCurrencyCodeByProductId(ENERGY_BUNDLE));
			// The store price matches the default, so there is no sale.
			Assert.Null(Env.iaps.GetIAPSaleState(Iap("iap_energy_bundle")));
			Assert.ThrowsAny<System.Exception>(() => Env.iaps.BuyIAP(Iap("iap_energy_bundle"), null, null, null));
		}

		[Fact]
		public void PurchaseIAP_Unpaid_IsCancelledAndGrantsNothing()
		{
			int before = Bundles();
			bool ended = false;
			Env.play.PurchaseIAP(Iap("iap_energy_bundle"), false, null, () => ended = true);
			// Forty frames are enough for the whole store round trip and the server answer to
			// finish.
			Engine.RunFrames(40);
			Assert.True(ended);
			Assert.Equal(before, Bundles());
			Assert.Empty(Validations());
			// A purchase that is never paid is reported as cancelled to both Env.playhaven and
			// Env.gameAnalytics.
			Assert.Contains("IAPCanceled", Env.playhaven.iapEvents);
			Assert.Contains("IAPS__PURCHASE_CANCELED iap_energy_bundle", Env.gameAnalytics.events);
		}

		[Fact]
		public void PurchaseIAP_Paid_IsValidatedOnceGrantedOnceAndTheReceiptConfirmed()
		{
			Billing.paid = true;
			int before = Bundles();
			bool ended = false, succeeded = false;
			Env.play.PurchaseIAP(Iap("iap_energy_bundle"), false, () => succeeded = true, () => ended = true);
			Engine.RunFrames(40);
			Assert.True(succeeded);
			Assert.True(ended);
			Assert.Equal(before + 1, Bundles());
			// The server's inventory got the same grant as the client's.
			Assert.Equal(Bundles(), Env.cgs.state.Inventory.GetCount("energy_refill_large"));
			// A consumable is validated with Cmd_IAPValidateGVS, once; a subscription is validated
			// with Cmd_IAPValidateGSS (661).
			Assert.IsType<Cmd_IAPValidateGVS>(Validations().Single());
			Assert.Contains(Upsight.events, e => e.name == "economy.iap.buy");
			Assert.Contains("TrackRevenue iap_energy_bundle", Env.gameAnalytics.events);
			// The receipt is confirmed with the store and no longer kept in Env.androidreceipt.
			Assert.Empty(Billing.unconfirmed);
			Assert.Empty(Env.androidreceipt);
			// More frames neither grant nor validate again.
			Engine.RunFrames(40);
			Assert.Equal(before + 1, Bundles());
			Assert.Single(Validations());

			// Bought again while the first try still waits, the store's answer completes the second.
			bool again = false;
			// The first buy passes no callbacks. The second buy's success callback still runs when
			// the store answers.
			Env.iaps.BuyIAP(Iap("iap_energy_bundle"), null, null, null);
			Env.iaps.BuyIAP(Iap("iap_energy_bundle"), () => again = true, null, null);
			Engine.RunFrames(40);
			Assert.True(again);
		}

		[Fact]
		public void PurchaseIAP_PaidSubscription_IsValidatedAsASubscriptionAndActiveOnBothSides()
		{
			Billing.paid = true;
			var vip = Env.play.reference.Get<SubscriptionRef>("subscription_vip_monthly");
			Env.play.PurchaseIAP(Iap("iap_vip_monthly"), false, null);
			Engine.RunFrames(40);
			Assert.IsType<Cmd_IAPValidateGSS>(Validations().Single());
			Assert.True(Env.play.IsSubscriptionActive(vip));
			Assert.Empty(Billing.unconfirmed);
		}

		[Fact]
		public void PurchaseIAP_Failed_GoesThroughTheFailureHandlerAndGrantsNothing()
		{
			// A failed purchase runs the end callback but not the success one. It is not reported
			// as IAPCanceled, so failure and cancel stay separate.
			Billing.purchaseFails = true;
			int before = Bundles();
			bool ended = false, succeeded = false;
			Env.play.PurchaseIAP(Iap("iap_energy_bundle"), false, () => succeeded = true, () => ended = true);
			Engine.RunFrames(40);
			Assert.True(ended);
			Assert.False(succeeded);
			Assert.Equal(before, Bundles());
			Assert.Empty(Validations());
			Assert.DoesNotContain("IAPCanceled", Env.playhaven.iapEvents);
		}

		[Fact]
		public void BeginIAPs_WhenTheStoreFailsValidation_CallsOnFailed()
		{
			Billing.validationFails = true;
			// Products are validated while validationFails is set. BeginIAPs then calls its
			// failure callback, not the ready one, and leaves the service CLOSED.
			Env.iaps.IAP.ValidateProducts(new[] { ENERGY_BUNDLE });
			bool ready = false, failed = false;
			Env.iaps.BeginIAPs(() => ready = true, () => failed = true);
			Engine.RunFrames(5);
			Assert.True(failed);
			Assert.False(ready);
			Assert.Equal(Services.IAPs.IAPsState.CLOSED, Env.iaps.iapsState);
		}

		[Fact]
		public void AReceiptTheServerHasSeen_IsNotGrantedAgainAndIsResentLater()
		{
			Billing.paid = true;
			int before = Bundles();
			Env.play.PurchaseIAP(Iap("iap_energy_bundle"), false, null);
			Engine.RunFrames(40);
			// The store sends the same purchase again.
			AInAppPurchase.RaiseReceiptReceived(new ReceiptReceivedEventArgs(new Receipt(ENERGY_BUNDLE, ItemType.ITEM_TYPE_INAPP, "token-1",
				"{\"orderId\":\"GPA.1\",\"productId\":\"" + ENERGY_BUNDLE + "\",\"purchaseToken\":\"token-1\"}"), ENERGY_BUNDLE, ResponseOrigin.PURCHASE));
			Engine.RunFrames(5);
			Assert.Equal(2, Validations().Count);
			Assert.Equal(before + 1, Bundles());
			Assert.True(Env.androidreceipt.ContainsKey(ENERGY_BUNDLE));
			Engine.RunFrames(620);
			Assert.Equal(3, Validations().Count);
			Assert.Equal(before + 1, Bundles());
		}

		[Fact]
		public void RestoreDurable_ValidatesAndGrantsAReceiptPaidWhileTheSessionWasClosed()
		{
			Billing.paid = true;
			int before = Bundles();
			// This purchase is made directly on the wrapper before BeginIAPs, so nothing is
			// validated or granted until BeginIAPs and RestoreDurable run.
			AIAP_Wrapper.Instance.RequestPurchase(ENERGY_BUNDLE);
			Engine.RunFrames(5);
			Assert.Empty(Validations());
			Assert.Equal(before, Bundles());
			bool ready = false;
			Env.iaps.BeginIAPs(() => ready = true, null);
			Engine.RunFrames(5);
			Assert.True(ready);
			Env.iaps.RestoreDurable(null);
			Engine.RunFrames(5);
			Assert.Single(Validations());
			Assert.Equal(before + 1, Bundles());
			Assert.Empty(Billing.unconfirmed);
		}

		[Fact]
		public void Restart_SubscribesOnceAgain_SoAPaidPurchaseIsGrantedOnce()
		{
			// After Restart, one paid purchase still produces exactly one validation and one
			// grant.
			Env.iaps.Restart();
			Billing.paid = true;
			int before = Bundles();
			Env.play.PurchaseIAP(Iap("iap_energy_bundle"), false, null);
			Engine.RunFrames(40);
			Assert.Single(Validations());
			Assert.Equal(before + 1, Bundles());
		}

		[Fact]
		public void Prices_AreTheStoresStringOrTheDefault_AndAStorePriceOffTheDefaultIsASale()
		{
			var items = new StoreItemsReceivedEventArgs { Status = ResponseStatus.RESULT_OK };
			items.Items.Add(new StoreItem { Sku = "com.zenmetor.ck3.gold_pack_large", Price = "3,49 €", CurrencyCode = "EUR", PriceValue = 3.49m });
			// A price string from the store is shown exactly as the store sent it. The small pack,
			// absent from this event, keeps its default "$0.99".
			AInAppPurchase.RaiseStoreItemsReceived(items);
			Assert.Equal("3,49 €", Env.iaps.GetPriceOfIAP(Iap("iap_gold_pack_large")));
			Assert.Equal("$0.99", Env.iaps.GetPriceOfIAP(Iap("iap_gold_pack_small")));

			// A store price of 2.99 differs from the large pack's default, so it becomes a sale
			// with salePrice 2.99. The small pack, at its default, has no sale.
			Billing.products["com.zenmetor.ck3.gold_pack_large"] = 2.99m;
			Env.iaps.IAP.ValidateProducts(new[] { "com.zenmetor.ck3.gold_pack_large", "com.zenmetor.ck3.gold_pack_small" });
			Assert.Equal(2.99f, Env.iaps.GetIAPSaleState(Iap("iap_gold_pack_large")).salePrice);
			Assert.Null(Env.iaps.GetIAPSaleState(Iap("iap_gold_pack_small")));
		}

		[Fact]
		public void FreeAdvertiseButton_ShowsItsParameterWithOrWithoutACross_OrHides()
		{
			var button = new GameObject("Ad").AddComponent<FreeAdvertiseButton>();
			button.advertiseObject = new GameObject("Badge");
			button.label = new GameObject("Label").AddComponent<LabelLocalization>();
			// With the third argument true the parameter gets an "x" prefix ("x5"); with false it
			// is shown as given.
			button.Activate(true, "5", true);
			Assert.Equal("x5", button.label.nonLocalizedText);
			button.Activate(true, "Free", false);
			Assert.Equal("Free", button.label.nonLocalizedText);
			Assert.True(button.advertiseObject.activeSelf);
			button.Activate(false, "Free", false);
			Assert.False(button.advertiseObject.activeSelf);
		}

		[Fact]
		public void RewardPlate_ShowsTheStoreItemsNameAndItsAmountOnlyAboveOne()
		{
			var plate = new GameObject("Plate").AddComponent<IAPPurchaseRewardPlate_Currency>();
			plate.Icon = new GameObject("Icon").AddComponent<StoreItemIcon>();
			plate.X = new GameObject("X").AddComponent<LabelLocalization>();
			plate.Count = new GameObject("Count").AddComponent<LabelLocalization>();
			plate.Label = new GameObject("Label").AddComponent<LabelLocalization>();
			// store_hc_pack_small shows its amount, 100, and its localized name. Init is called on
			// the same plate again for a large energy refill, and then the X label is hidden.
			plate.Init(Env.play.reference.Get<StoreItemRef>("store_hc_pack_small"));
			Assert.Equal("100", plate.Count.nonLocalizedText);
			Assert.Equal(Zenmetor.Localization.Strings.GetString("LID_STORE_HC_PACK_SMALL"), plate.Label.nonLocalizedText);
			Assert.True(plate.Count.gameObject.activeSelf);
			plate.Init(Env.play.reference.Get<StoreItemRef>("store_energy_refill_large"));
			Assert.False(plate.X.gameObject.activeSelf);
		}
	}
}
