/*
 * Checks the store-side records on the booted catalogue: offers, drops, rewards, the starting
 * state, tier coefficients, curves, play constants, player config, traps and skins. The
 * constructor listens to Unity's log only while BootGame runs, so the first test can confirm that
 * boot logged success and no error or exception. Many tests change raw fields on a catalogue
 * record and then call CacheReference or Refresh again, to see how bad input is parsed or
 * rejected. One test swaps in a whole reference built from inline JSON to check that an override
 * is applied.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Services;
using UnityEngine;
using Xunit;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Game.Tests
{
	public class CatalogueStoreTests : EngineTest
	{
		/// <summary>
		/// Holds the boot-time log lines as "&lt;LogType&gt;: &lt;text&gt;", so a test can match on
		/// prefixes such as "Log: ", "Error" or "Exception".
		/// </summary>
		private readonly List<string> _bootLog = new List<string>();
		private readonly IClientRuntimeReference _reference;

		public CatalogueStoreTests()
		{
			// Only the message text and its type are kept; the stack trace is discarded.
			LogCallback collect = (text, stackTrace, type) => _bootLog.Add(type + ": " + text);
			Application.logMessageReceived += collect;
			BootGame();
			// The handler is removed straight after boot, so log output from the tests themselves
			// never ends up in _bootLog.
			Application.logMessageReceived -= collect;
			_reference = Env.play.reference;
		}

		private T Get<T>(string id) where T : class
		{
			return _reference.Get<T>(id);
		}

		[Fact]
		public void StoreOffer_IsLinkedToItsItemAndRecipeWithTheSegmentOverridesApplied()
		{
			Assert.Contains("Log: Boot: reference loaded", _bootLog);
			Assert.DoesNotContain(_bootLog, line => line.StartsWith("Error") || line.StartsWith("Exception"));

			var offer = Get<StoreItemRef>("store_weapon_assault_02");
			Assert.Same(Get<WeaponRef>("weapon_assault_02"), offer.item);
			Assert.Same(Get<CraftRecipeRef>("recipe_weapon_assault_02"), offer.craftRecipe);
			Assert.Equal(StoreItemVisibilityType.ALWAYS, offer.visibilityType);
			Assert.Equal(12000, offer.mainPrice);
			// The mainPrice field keeps the catalogue value, while GetMainPrice returns the price
			// after the segment override.
			Assert.Equal(9900, offer.GetMainPrice());
			Assert.Equal(20, offer.Get_sale_percent());
			Assert.Equal("LID_STORE_BADGE_SALE", offer.Get_lid_badge_text());
			Assert.Equal(150, offer.GetSecondaryPrice());
			Assert.Equal("hc", offer.GetSecondaryPriceCurrency());
		}

		[Fact]
		public void StoreOfferRefresh_FollowsTheOverriddenItemAndDropsAZeroSecondaryPrice()
		{
			var promo = Get<StoreItemRef>("store_energy_refill_promo");
			// The override replaces the offer's item and amount: the promo sells the large refill,
			// three at a time.
			Assert.Same(Get<EnergyRef>("energy_refill_large"), promo.item);
			Assert.Equal(3, promo.Get_amount());

			// Its raw data names hc for a secondary price of zero; no recipe and no visibility.
			var scope = Get<StoreItemRef>("store_upgrade_assault_02_scope");
			// The raw data names hc, but because the secondary price is zero the currency reads as
			// null.
			Assert.Null(scope.GetSecondaryPriceCurrency());
			Assert.Null(scope.craftRecipe);
			// No visibility in the data gives ALWAYS.
			Assert.Equal(StoreItemVisibilityType.ALWAYS, scope.visibilityType);

			// Every offer that sells an upgrade is linked back once, however often it refreshes.
			var upgrade = Get<WeaponUpgradeEntityRef>("upgrade_assault_02_scope");
			// Refreshing again must not add this offer a second time to the upgrade's list of
			// offers.
			scope.Refresh();
			Assert.Equal(new[] { "store_upgrade_assault_02_scope", "store_upgrade_assault_02_scope_bundle" }, CatalogueMissionTests.Ids(upgrade.upgradeStoreItems));
			Assert.Equal(new[] { "store_upgrade_assault_02_barrel" }, CatalogueMissionTests.Ids(Get<WeaponUpgradeEntityRef>("upgrade_assault_02_barrel").upgradeStoreItems));

			scope.visibility = "always";
			// The lower-case "always" is rejected with ArgumentException, so the visibility text
			// is matched case-sensitively.
			Assert.Throws<ArgumentException>(() => scope.Refresh());
		}

		[Fact]
		public void Drops_GiveTheOverriddenStoreItemOrNothingAndFillTheScoreRewards()
		{
			Assert.Same(Get<StoreItemRef>("store_energy_refill_large"), Get<DropRef>("drop_mystery_common_energy").storeItem);
			// A drop with no store item, even after overrides, gives null.
			Assert.Null(Get<DropRef>("drop_mystery_common_empty").storeItem);

			// The common group holds an empty drop and a disabled one besides the energy.
			Assert.Equal(new InternedString[] { "store_energy_refill_large" }, Get<ScoreRewardRef>("reward_score_bronze").storeItems);
			Assert.Equal(new[] { "reward_score_bronze", "reward_score_gold" }, CatalogueMissionTests.Ids(Get<ChaseItemsRef>("chase_weekly_01").rewards));
		}

		[Fact]
		public void Reward_ReadsItsCurrenciesAndStoreItems_AndAnUnknownStoreItemThrows()
		{
			var reward = Get<RewardRef>("reward_mission_001");
			Assert.Equal(new[] { "sc:500", "hc:5" }, reward.currencies.Select(c => c.currencyId + ":" + c.amount));
			// convertedList is null once the currencies have been read from it.
			Assert.Null(reward.convertedList);
			Assert.Equal(new[] { Get<StoreItemRef>("store_energy_refill_small"), Get<StoreItemRef>("store_upgrade_assault_02_barrel") }, reward.store_items);
			// The reward holds the catalogue instances themselves, not copies.
			Assert.Same(reward.store_items[0], Get<StoreItemRef>("store_energy_refill_small"));
			Assert.Empty(Get<RewardRef>("reward_daily_login").store_items);

			reward.store_item_ids = new List<InternedString> { "store_energy_refill_small", "store_weapon_missing" };
			// Once the list holds an unknown id, recaching throws KeyNotFoundException.
			Assert.Throws<KeyNotFoundException>(() => reward.CacheReference(_reference));
		}

		[Fact]
		public void StartingState_IsParsedAndABadEntryKeepsWhatCameBeforeIt()
		{
			var state = Get<GameStateRef>("initial");
			Assert.Equal(new[] { "sc:2000", "hc:20" }, state.currencies.Select(c => c.currencyId + ":" + c.amount));
			Assert.Equal(new[] { "weapon_assault_02", "weapon_sniper_01" }, state.GetWeapons());
			Assert.Equal(new[] { "upgrade_assault_02_scope", "upgrade_assault_02_barrel" }, state.GetWeaponUpgrades()["weapon_assault_02"]);
			Assert.Equal(new[] { "energy_refill_small", "energy_refill_large" }, state.GetConsumables());
			Assert.Equal(3, state.GetConsumableCount("energy_refill_small"));
			// A consumable that is not in the state counts as 0.
			Assert.Equal(0, state.GetConsumableCount("energy_refill_huge"));
			Assert.Equal(new[] { "skin_agent_default" }, state.GetBodySkins());
			Assert.Empty(state.GetCompletedMissions());

			state.weapons = ",weapon_sniper_01,,";
			state.weapon_upgrades = "weapon_sniper_01,upgrade_sniper_01_scope;broken;weapon_assault_02,upgrade_assault_02_scope";
			state.consumables = "energy_refill_small=2,energy_refill_large=x,energy_refill_huge=1";
			state.completed_missions = "mission_001,mission_002";
			// Recaching reparses the raw strings: empty weapon entries are skipped, and parsing of
			// upgrades and consumables stops at the first bad entry.
			state.CacheReference(_reference);
			Assert.Equal(new[] { "weapon_sniper_01" }, state.GetWeapons());
			Assert.Equal(new[] { "upgrade_sniper_01_scope" }, state.GetWeaponUpgrades()["weapon_sniper_01"]);
			// The entry for weapon_assault_02 comes after "broken", so it is never read.
			Assert.False(state.GetWeaponUpgrades().ContainsKey("weapon_assault_02"));
			// The value "x" ends consumable parsing, so energy_refill_huge, which comes after it,
			// is missing.
			Assert.Equal(new[] { "energy_refill_small" }, state.GetConsumables());
			Assert.Equal(new[] { "mission_001", "mission_002" }, state.GetCompletedMissions());
		}

		[Fact]
		public void TierCoefficients_AreSortedByTierWithTheirInflationAndOverrides()
		{
			var first = Get<TierCoefficientsRef>("tier_coeff_1");
			// GetAllSorted is static: one list shared by every tier record, sorted by tier.
			Assert.Equal(new[] { "tier_coeff_1", "tier_coeff_2", "tier_coeff_3" }, CatalogueMissionTests.Ids(TierCoefficientsRef.GetAllSorted()));
			Assert.Equal(new[] { "sc:1", "hc:80" }, first.inflationCoefficients.Select(c => c.currencyId + ":" + c.ratio));
			Assert.Equal(1.35f, Get<TierCoefficientsRef>("tier_coeff_2").Get_coeffA());
			Assert.Equal(400f, Get<TierCoefficientsRef>("tier_coeff_3").Get_coeffB());

			// The list is shared: it is built by the first record cached after a clear.
			first.ClearCache();
			Assert.Null(TierCoefficientsRef.GetAllSorted());
			// Caching just the first record rebuilds the whole shared list, with the catalogue
			// instances in it.
			first.CacheReference(_reference);
			Assert.Same(Get<TierCoefficientsRef>("tier_coeff_2"), TierCoefficientsRef.GetAllSorted()[1]);

			// A remote override of the list is the one read.
			Env.play.AssignReference(new MemoryStream(Encoding.UTF8.GetBytes(@"{ ""overrides"": { ""t"": { ""convertedList"": ""[{\""currencyId\"":\""hc\"",\""ratio\"":90}]"" } },
				""records"": { ""TierCoefficientsRef"": [ { ""id"": ""t"", ""convertedList"": ""[]"" } ] } }")));
			Env.play.CacheAllReferences();
			Env.play.RefreshAllReferences();
			Assert.Equal(90f, Env.play.reference.Get<TierCoefficientsRef>("t").inflationCoefficients.Single().ratio);
		}

		[Fact]
		public void Curves_AreReadFromText_AndPlayConstsReadTheirValuesOrDefaults()
		{
			var falloff = Get<CurveRef>("curve_damage_falloff_sniper");
			Assert.Equal(new[] { 0f, 50f, 120f }, falloff.Curve.keys.Select(k => k.time));
			Assert.Equal(0.7f, falloff.Curve.Evaluate(85f), 4);
			// The parsed curve is kept, so every read returns the same instance.
			Assert.Same(falloff.Curve, falloff.Curve);
			// A trailing ";" leaves an empty key, and reading Curve then throws FormatException.
			Assert.Throws<FormatException>(() => new CurveRef { curve_data = "0,1;" }.Curve);

			var consts = new PlayConsts(_reference);
			Assert.Equal(0.8f, consts.robotShieldMaxDistortion);
			Assert.Equal(1.5f, consts.robotShieldDistortionCoefT);
			Assert.Equal(0.625f, consts.robotImmortalityCurveRef.Curve.Evaluate(0.25f), 4);

			// With an empty reference, each constant falls back to its default and the curve stays
			// null.
			var empty = new PlayConsts(Reference.Load(new MemoryStream(Encoding.UTF8.GetBytes("{}"))));
			Assert.Equal(new[] { 1f, 0.5f, 1f, 0.3f }, new[] { empty.robotShieldMaxDistortion, empty.robotShieldDistortionCoefN, empty.robotShieldDistortionCoefT, empty.pvpBotDroneShuffleCoeff });
			Assert.Null(empty.robotImmortalityCurveRef);
		}

		[Fact]
		public void PlayerConfig_ListsKeepEmptyEntriesAndBadNumbersGiveZero()
		{
			Assert.Equal(new[] { "weapon_assault_02", "weapon_sniper_01" }, PlayerRef.GetList(_reference, "player_start_weapons"));
			Assert.Equal(30, PlayerRef.GetInt(_reference, "player_max_energy"));
			// A value that is not a number gives 0 rather than throwing.
			Assert.Equal(0, PlayerRef.GetInt(_reference, "player_callsign_prefix"));

			var weapons = Get<PlayerRef>("player_start_weapons");
			weapons.value = "weapon_assault_02,,weapon_sniper_01";
			// Splitting keeps empty entries, unlike the weapons list of the starting state.
			Assert.Equal(new[] { "weapon_assault_02", "", "weapon_sniper_01" }, PlayerRef.GetList(_reference, "player_start_weapons"));
			weapons.value = null;
			// A null value gives a null list, and 0 as a number.
			Assert.Null(PlayerRef.GetList(_reference, "player_start_weapons"));
			Assert.Equal(0, PlayerRef.GetInt(_reference, "player_start_weapons"));
		}

		[Fact]
		public void Trap_ChanceIsByLevelWithinZeroToOne_AndItsEvolveCostTakesOverrides()
		{
			var trap = Get<TrapRef>("trap_mine_shock");
			Assert.Equal(new[] { Get<GameplayEffectRef>("effect_stun"), Get<GameplayEffectRef>("effect_burn") }, trap.effects);
			// Levels count from 1, so level 0 and any level past the end of the list give 0.
			Assert.Equal(new[] { 0f, 0.25f, 0.6f, 0f }, new[] { trap.GetChance(0), trap.GetChance(1), trap.GetChance(3), trap.GetChance(4) });

			trap.chanceByLevel = new List<float> { 1f, -0.1f, 1.5f };
			// Values outside 0 to 1 become 0, not clamped: -0.1 and 1.5 both give 0, and 1 is
			// kept.
			Assert.Equal(new[] { 1f, 0f, 0f }, new[] { trap.GetChance(1), trap.GetChance(2), trap.GetChance(3) });

			// evolves holds ids, which are looked up here.
			var evolve = Get<EvolveRef>(trap.evolves[0]);
			Assert.Equal(4000, evolve.GetMainPrice());
			Assert.Equal(25, evolve.GetSecondaryPrice());
		}

		[Fact]
		public void BodySkin_ReadsItsCutscenesAndLinksAVoiceoverOnlyWhenNamed()
		{
			var skin = Get<PlayerBodySkinRef>("skin_agent_default");
			Assert.Equal(new[] { "mission_intro:intro_default", "mission_outro:outro_default" }, skin.cutscenesMap.Select(c => c.type_tag + ":" + c.settings_tag));
			Assert.Same(Get<VoiceoverRef>("voiceover_agent_male"), skin.voiceover);

			var plain = Get<PlayerBodySkinRef>("skin_agent_stealth");
			// A skin with no cutscene data gets an empty map, not null, and gets no voiceover when
			// none is named.
			Assert.Empty(plain.cutscenesMap);
			Assert.Null(plain.voiceover);
		}
	}
}
