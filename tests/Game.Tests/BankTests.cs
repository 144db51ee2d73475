/*
 * Opens the bank dialogs of the booted game and works them as a player would. Taps go through
 * DialogTests.Tap, and time passes with Engine.RunFrame, RunFrames or RunUntil. Results are read
 * from the shown plates' labels and badge objects and from the dialogs' parts. Billing's flags
 * (paid, validationFails) steer each purchase, and its requested list shows which products were
 * sent to the store. Currency and inventory are checked both in the local rules' game state and in
 * Env.cgs.state. A destroyed dialog is checked with == null, which the engine's Object operator
 * answers true for, unlike Assert.Null, which sees only the reference.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.IAP;

namespace Game.Tests
{
	/// <summary>The banks, their plates and the purchase dialogs on the booted game; the billing stand-in pays only when a test says.</summary>
	public class BankTests : EngineTest
	{
		public BankTests()
		{
			BootGame();
			Engine.RunFrames(2);
		}

		/// <summary>
		/// Reads the text under a path inside a component's object, through DialogTests.Text.
		/// </summary>
		private static string Text(Component root, string path) { return DialogTests.Text(root, path); }
		private static string Text(LabelLocalization label) { return label.label.text; }
		/// <summary>
		/// The player's current hc, as the local rules count it.
		/// </summary>
		private static long HC() { return Env.play.rules.GetCurrencyRules().GetCurrencyAmount("hc"); }

		/// <summary>
		/// The grid's children that carry a T, in GetChildList's order. Children without one are
		/// skipped, so a grid showing one plate type yields none of the other.
		/// </summary>
		private static List<T> Shown<T>(UIGrid grid) where T : Component
		{
			return grid.GetChildList().Select(t => t.GetComponent<T>()).Where(c => c != null).ToList();
		}

		/// <summary>
		/// Runs one frame after Create so the dialog can set itself up before the grid is read.
		/// </summary>
		private static BankDialog OpenBank()
		{
			var bank = BankDialog.Create();
			Engine.RunFrame();
			return bank;
		}

		[Fact]
		public void Bank_ListsTheValidatedPacksOfTheMainTabSortedWithPricesAndBadges()
		{
			var bank = OpenBank();
			var plates = Shown<BankPlate>(bank.Grid);
			// After sorting, index 1 is the $4.99 pack with every badge, index 2 the plain $0.99
			// pack of 100 hc, and index 3 the free card. Later tests tap plates by these indexes.
			Assert.Equal(new[] { "$0.49", "$4.99", "$0.99", "Free" }, plates.Select(p => Text(p.PriceLabel)));
			Assert.Equal(new[] { "1", "550", "100", "Free" }, plates.Select(p => Text(p.HardCurrencyLabel)));
			var large = plates[1];
			Assert.True(large.MostPopular.activeSelf && large.SaleBadge.activeSelf && large.BonusLabel.gameObject.activeSelf && large.RewardBadge.activeSelf);
			Assert.Equal("Most popular", Text(large.MostPopularText));
			Assert.Equal("25% off", Text(large.SaleText));
			Assert.Equal("50% more free", Text(large.BonusLabel));
			Assert.False(plates[2].MostPopular.activeSelf || plates[2].SaleBadge.activeSelf || plates[2].BonusLabel.gameObject.activeSelf || plates[2].RewardBadge.activeSelf);
			Assert.False(plates[3].RewardBadge.activeSelf);
			Assert.False(bank.LoadPart.activeSelf || bank.RetryPart.activeSelf);
			Assert.True(bank.subsSwitchGO.activeSelf);
			Assert.Equal(5, bank.DotsControl.Dots.Count());
			// Opening the bank counts one launch in Env.playhaven.
			Assert.Equal(1, Env.playhaven.bankLaunches);
		}

		[Fact]
		public void Bank_ShowsTheLoadPartWhileValidating_ThenFills()
		{
			// Keeps the validated product ids, then validates an empty list so the bank opens with
			// nothing to show.
			var ids = Env.iaps.IAP.GetValidatedProducts().Select(p => p.productIdentifier).ToArray();
			Env.iaps.IAP.ValidateProducts(new string[0]);
			var bank = OpenBank();
			Assert.True(bank.LoadPart.activeSelf);
			Assert.Empty(Shown<BankPlate>(bank.Grid));
			Env.iaps.IAP.ValidateProducts(ids);
			// Validating the saved ids again lets the open bank leave its load part and build the
			// four plates.
			RunUntil(() => !bank.LoadPart.activeSelf);
			Assert.Equal(4, Shown<BankPlate>(bank.Grid).Count);
			Assert.False(bank.RetryPart.activeSelf);
		}

		[Fact]
		public void Bank_ShowsTheRetryPartWhenValidationFails_AndRetryFills()
		{
			// With validationFails set, validation fails and the bank switches to its retry part.
			Billing.validationFails = true;
			Env.iaps.IAP.ValidateProducts(new string[0]);
			var bank = OpenBank();
			RunUntil(() => bank.RetryPart.activeSelf);
			Assert.False(bank.LoadPart.activeSelf);
			Assert.Empty(Shown<BankPlate>(bank.Grid));
			// Clearing the flag before tapping Retry lets the next validation succeed.
			Billing.validationFails = false;
			DialogTests.Tap(bank, "RetryPart/RetryButton");
			RunUntil(() => !bank.LoadPart.activeSelf);
			Assert.Equal(4, Shown<BankPlate>(bank.Grid).Count);
			Assert.False(bank.RetryPart.activeSelf);
		}

		[Fact]
		public void Bank_TabsSwitchBetweenPacksAndSubscriptions()
		{
			var bank = OpenBank();
			// Tapping a tab by name rebuilds the same grid with only that tab's plates.
			DialogTests.Tap(bank.tabControl, "Subscriptions");
			var subs = Shown<BankSubscriptionPlate>(bank.Grid);
			Assert.Equal(2, subs.Count);
			Assert.Empty(Shown<BankPlate>(bank.Grid));
			Assert.Equal(new[] { "1 month", "12 months" }, subs.Select(p => Text(p.infoLabel)));
			// Each subscription price sits under the plate's item icon, in a child object named
			// vip(Clone).
			Assert.Equal(new[] { "$4.99", "$39.99" }, subs.Select(p => Text(p.itemIcon, "vip(Clone)/Price")));
			Assert.True(bank.tabControl.Items[1].IsSelected && !bank.tabControl.Items[0].IsSelected);
			DialogTests.Tap(bank.tabControl, "Normal");
			Assert.Equal(4, Shown<BankPlate>(bank.Grid).Count);
			Assert.Empty(Shown<BankSubscriptionPlate>(bank.Grid));
		}

		[Fact]
		public void Bank_AnUnpaidPurchaseGrantsNothing_APaidOneGrantsOnceAndUpdatesTheLabel()
		{
			var bank = OpenBank();
			long before = HC();
			// Index 2 is the $0.99 pack of 100 hc. With paid unset, the store is asked once and no
			// hc is granted.
			DialogTests.Tap(Shown<BankPlate>(bank.Grid)[2], "BuyButton");
			Engine.RunFrames(40);
			Assert.Equal(before, HC());
			Assert.Equal(new[] { "com.zenmetor.ck3.gold_pack_small" }, Billing.requested);
			Billing.paid = true;
			DialogTests.Tap(Shown<BankPlate>(bank.Grid)[2], "BuyButton");
			Engine.RunFrames(40);
			Assert.Equal(before + 100, HC());
			// The bank's hc label is refreshed with the short form of the new amount.
			Assert.Equal(UIUtil.ToShortString(before + 100), Text(bank.HardCurrencyLabel));
			// More frames grant nothing again, so the purchase is applied once.
			Engine.RunFrames(40);
			Assert.Equal(before + 100, HC());
		}

		[Fact]
		public void Plates_Offline_ShowTheNetworkErrorAndBuyNothing()
		{
			// The endless bank is opened while still online; reachability is switched off only for
			// the taps.
			var endless = EndlessModeBankDialog.Create();
			Engine.RunFrame();
			Application.internetReachability = NetworkReachability.NotReachable;
			try
			{
				// Offline, a buy tap shows the network error dialog and closes the endless bank.
				DialogTests.Tap(endless.plates[0].GetComponentInChildren<EndlessModeBankPlate>(), "BuyButton");
				Assert.Equal("NETWORK ERROR", Text(Object.FindObjectOfType<StandardDialog>().Title));
				Assert.True(endless == null);
				var bank = OpenBank();
				DialogTests.Tap(Shown<BankPlate>(bank.Grid)[2], "BuyButton");
				// The main bank's buy tap also opens a network error dialog, the second one shown.
				// The finally block restores reachability for later tests.
				Assert.Equal(2, Object.FindObjectsOfType<StandardDialog>().Length);
			}
			finally
			{
				Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			}
			// No product was sent to the store while offline.
			Assert.Empty(Billing.requested);
		}

		[Fact]
		public void Bank_APackWithARewardShowsItsContentsBeforeAndAfterBuying()
		{
			// The $4.99 pack at index 1 first opens its reward dialog; closing that dialog buys
			// nothing.
			Billing.paid = true;
			var bank = OpenBank();
			long before = HC();
			DialogTests.Tap(Shown<BankPlate>(bank.Grid)[1], "BuyButton");
			DialogTests.Tap(Object.FindObjectOfType<IAPPurchaseRewardDialog>(), "CloseButton");
			Assert.Null(Object.FindObjectOfType<IAPPurchaseRewardDialog>());
			DialogTests.Tap(Shown<BankPlate>(bank.Grid)[1], "BuyButton");
			var dialog = Object.FindObjectOfType<IAPPurchaseRewardDialog>();
			// One frame later the store has still not been asked. The dialog shows the contents in
			// its first group, with the price on its buy button.
			Engine.RunFrame();
			Assert.Empty(Billing.requested);
			Assert.True(dialog.Groups[0].gameObject.activeSelf && !dialog.Groups[1].gameObject.activeSelf);
			Assert.Equal("$4.99", Text(dialog.BuyButtonLabel));
			var plates = Shown<IAPPurchaseRewardPlate>(dialog.Grid);
			// The contents: the pack's 550 hc, one consumable, and 100 hc more from the reward.
			Assert.Equal(new[] { "550", "1", "100" }, plates.Select(p => Text(p, "Count")));
			Assert.IsType<IAPPurchaseRewardPlate_Consumable>(plates[1]);
			// Buying from the dialog closes it and opens a new one showing its second group, the
			// after-purchase view with the same three plates; OK closes that one.
			DialogTests.Tap(dialog.Groups[0], "BuyButton");
			Engine.RunFrames(40);
			Assert.True(dialog == null);
			var after = Object.FindObjectOfType<IAPPurchaseRewardDialog>();
			Assert.True(after.Groups[1].gameObject.activeSelf && !after.Groups[0].gameObject.activeSelf);
			Assert.Equal(3, Shown<IAPPurchaseRewardPlate>(after.Grid).Count);
			DialogTests.Tap(after.Groups[1], "OKButton");
			Assert.True(after == null);
			// The pack and its reward, as the dialogs showed them, here and on the server; a payer
			// no longer sees the reward badge or the pack hidden from payers.
			foreach (var state in new[] { Env.play.rules.gameState, Env.cgs.state })
			{
				Assert.Equal(before + 550 + 100, state.currencies["hc"]);
				// The consumable lands in the inventory as energy_refill_small, both locally and
				// on the server.
				Assert.Equal(4, state.Inventory.GetCount("energy_refill_small"));
				Assert.Equal(1, state.PlayerData.IAPsPurchased);
			}
			var bankPlates = Shown<BankPlate>(bank.Grid);
			Assert.Equal(new[] { "$4.99", "$0.99", "Free" }, bankPlates.Select(p => Text(p.PriceLabel)));
			Assert.False(bankPlates[0].RewardBadge.activeSelf);
		}

		[Fact]
		public void Bank_DraggingThePacksMovesTheDots()
		{
			var bank = OpenBank();
			var plate = Shown<BankPlate>(bank.Grid)[0].gameObject;
			// Which dots show their Marked object, in order.
			System.Func<IEnumerable<bool>> marked = () => bank.DotsControl.Dots.Select(d => ((BankDot)d).Marked.gameObject.activeSelf);
			// At first only the first dot is marked.
			Assert.Equal(new[] { true, false, false, false, false }, marked());
			// A press followed by a 10000-pixel drag to the left on a plate leaves every dot
			// marked.
			UICamera.Notify(plate, "OnPress", true);
			UICamera.currentTouch.delta = new Vector2(-10000f, 0f);
			UICamera.Notify(plate, "OnDrag", UICamera.currentTouch.delta);
			Assert.All(marked(), Assert.True);
		}

		[Fact]
		public void Bank_FreeCurrencyButtonsAndTheFreeCard_HandOnToTheAdsAndOfferWalls()
		{
			var bank = OpenBank();
			// Both free-currency buttons are hidden, but calling their handlers directly still
			// hands on to the ads and offer walls.
			Assert.False(bank.WatchVideoButton.gameObject.activeSelf || bank.GetMoreButton.gameObject.activeSelf);
			bank.OnWhatchVideoTapped();
			bank.OnGetMoreTapped();
			Assert.True(Env.isOfferWallOpened);
			DialogTests.Tap(Shown<BankPlate>(bank.Grid)[3], "BuyButton");
			// The two handlers and the free card each make one request, in this order, and none
			// reaches Billing.
			Assert.Equal(new[] { "showDirectFreeVideos", "LaunchFreeCredits", "SponsorPay.LaunchOfferWall" }, AAds_Wrapper.requests);
			Assert.Empty(Billing.requested);
		}

		[Fact]
		public void Bank_RefillsForADonatorWithoutTheirHiddenPacks_AndClosesOnRequestOrTap()
		{
			var bank = OpenBank();
			// Marking the player as a payer and setting refreshBank makes the open bank rebuild on
			// the next frame and clear the flag. The $0.49 pack is then no longer listed.
			Env.play.rules.gameState.PlayerData.IAPsPurchased = 1;
			Env.refreshBank = true;
			Engine.RunFrame();
			Assert.False(Env.refreshBank);
			Assert.Equal(new[] { "$4.99", "$0.99", "Free" }, Shown<BankPlate>(bank.Grid).Select(p => Text(p.PriceLabel)));
			// The close button destroys the bank, counts one close and logs the bank navigation
			// event.
			DialogTests.Tap(bank, "CloseButton");
			Assert.True(bank == null);
			Assert.Equal(1, Env.playhaven.bankCloses);
			Assert.Contains("NAV__NAVIGATION bank", Env.gameAnalytics.events);
			var second = OpenBank();
			// closeBank shuts an open bank on the next frame and is then cleared.
			Env.closeBank = true;
			Engine.RunFrame();
			Assert.True(second == null);
			Assert.False(Env.closeBank);
		}

		[Fact]
		public void SubscriptionInfo_ShowsBenefitsAndPeriods_AndBuysTheSelectedOne()
		{
			var bank = OpenBank();
			DialogTests.Tap(bank.tabControl, "Subscriptions");
			// An empty path taps the plate itself, which opens the subscription info dialog.
			DialogTests.Tap(Shown<BankSubscriptionPlate>(bank.Grid)[0], "");
			var info = Object.FindObjectOfType<SubscriptionInfoDialog>();
			Assert.Equal("VIP Membership", Text(info.titleLabel));
			Assert.Equal(new[] { "Gold every day", "Faster energy refill" }, info.benefitPlatesParent.GetComponentsInChildren<UILabel>().Select(l => l.text));
			Assert.Equal(new[] { "1 month", "12 months" }, info.periodPlates.Take(2).Select(p => Text(p.periodLabel)));
			// Only two periods exist, so the third period plate is hidden.
			Assert.False(info.periodPlates[2].gameObject.activeSelf);
			Assert.Equal(SubscriptionPeriodPlate.State.SELECTED, info.periodPlates[0].state);
			Assert.Equal("Subscribe for", Text(info.purchaseLabel1));
			Assert.Equal("$4.99", Text(info.purchaseLabel2));
			// Selecting the second period deselects the first and moves the price label to $39.99.
			DialogTests.Tap(info.periodPlates[1], "");
			Assert.Equal(SubscriptionPeriodPlate.State.AVAILABLE, info.periodPlates[0].state);
			Assert.Equal("$39.99", Text(info.purchaseLabel2));
			long before = HC();
			Billing.paid = true;
			DialogTests.Tap(info, "purchaseButton");
			// A wait dialog is shown while the purchase runs and is gone after 40 frames.
			Assert.True(DialogWait.IsShown);
			Engine.RunFrames(40);
			Assert.False(DialogWait.IsShown);
			Assert.Equal(new[] { "com.zenmetor.ck3.vip_yearly" }, Billing.requested);
			// The yearly purchase raises hc by 150. It is recorded as the only subscription, both
			// locally and on the server.
			Assert.Equal(before + 150, HC());
			foreach (var state in new[] { Env.play.rules.gameState, Env.cgs.state })
				Assert.Equal("com.zenmetor.ck3.vip_yearly", state.subscriptions.Single().productId);
		}

		[Fact]
		public void EndlessBank_ListsUpToThreeUnlockPacks_AndABoughtOneLeavesTheList()
		{
			var bank = EndlessModeBankDialog.Create();
			Engine.RunFrame();
			var plates = bank.plates.Select(t => t.GetComponentInChildren<EndlessModeBankPlate>()).ToList();
			// The first three unlock packs are listed.
			Assert.Equal(new[] { "$1.99", "$2.99", "$3.99" }, plates.Select(p => Text(p.priceLabel)));
			Assert.Equal("100", Text(plates[0].powerLabel));
			// GetComponentsInChildren includes the stars plate's own transform, which Skip(1)
			// drops. That leaves one entry per star: one of three lit.
			Assert.Equal(new[] { true, false, false }, plates[0].starsPlate.GetComponentsInChildren<Transform>(true).Skip(1).Select(t => t.gameObject.activeSelf));
			// The endless bank asks the store directly: its receipt is granted once the IAPs are open.
			Env.iaps.BeginIAPs(null, null);
			Engine.RunFrames(5);
			Billing.paid = true;
			DialogTests.Tap(plates[0], "BuyButton");
			Engine.RunFrames(40);
			// The pack gives its store items (the M4) here and on the server.
			foreach (var state in new[] { Env.play.rules.gameState, Env.cgs.state })
				Assert.True(state.Inventory.HasItem("pack_endless_unlock_1") && state.Inventory.HasItem("weapon_assault_m4"));
			// Buying closes the endless bank. Opened again, it lists the next three packs, with
			// $4.99 joining as the bought one leaves.
			Assert.True(bank == null);
			var again = EndlessModeBankDialog.Create();
			Engine.RunFrame();
			Assert.Equal(new[] { "$2.99", "$3.99", "$4.99" }, again.plates.Select(t => Text(t.GetComponentInChildren<EndlessModeBankPlate>().priceLabel)));
		}

		[Fact]
		public void BuyTicket_ShowsTheFloorAndScore_AndBuysOnlyAReachedFloor()
		{
			// floor is shown plus one: floor 2 reads as Floor 3, and unlocking it needs floor 2
			// completed.
			var ticket = new TicketRef { floor = 2, price = 30 };
			var bought = new List<TicketRef>();
			var plate = BuyTicketPlate.Create(ticket, BuyTicketPlate.Type.Silver, bought.Add);
			Assert.Equal("Silver Ticket", Text(plate.ticketTitleLabel));
			Assert.Equal("Floor 3", Text(plate.storeyLabel));
			Assert.Equal("Complete floor 2 to unlock", Text(plate.notReachedLabel));
			Assert.Equal("30", Text(plate, "buyButton/Price"));
			// With no score for the floor, the plate hides its buy button and shows the unlock
			// hint.
			plate.Init(new Dictionary<int, long>());
			Assert.False(plate.buyButton.activeSelf);
			Assert.True(plate.notReachedLabel.gameObject.activeSelf);
			// A score under key 2, the ticket's floor, counts as reached. The best score is shown
			// with thousands separators.
			plate.Init(new Dictionary<int, long> { { 2, 12500 } });
			Assert.True(plate.buyButton.activeSelf && plate.scoreLabel.gameObject.activeSelf && !plate.notReachedLabel.gameObject.activeSelf);
			Assert.Equal("Best score: 12,500", Text(plate.scoreLabel));
			// Each tap hands the ticket to the callback, so two taps give it twice.
			DialogTests.Tap(plate, "buyButton");
			DialogTests.Tap(plate, "buyButton");
			Assert.Equal(new[] { ticket, ticket }, bought);
		}
	}
}
