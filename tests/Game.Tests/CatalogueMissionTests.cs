/*
 * Checks that the booted catalogue links chapters, missions, wave sets, player levels, loading
 * hints and PVP records to one another once caching and refresh have run. The constructor boots
 * the game, and every read goes through Env.play.reference, so the assertions run against that
 * loaded catalogue. Some tests build records by hand and call CacheReference or Refresh on them,
 * to see which failures escape and which are swallowed partway. Ids turns record lists into id
 * strings so that both order and content can be compared, and the store tests reuse it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.StringInterning;

namespace Game.Tests
{
	/// <summary>
	/// The chapter, mission, room, level, loading and PVP records on the shipped catalogue.
	/// </summary>
	public class CatalogueMissionTests : EngineTest
	{
		/// <summary>
		/// xUnit creates a new instance for each fact, so BootGame runs before every test in this
		/// class.
		/// </summary>
		public CatalogueMissionTests()
		{
			BootGame();
		}

		/// <summary>
		/// Shorthand for a typed lookup in the booted catalogue; the caller picks the record type
		/// as T.
		/// </summary>
		private static T Get<T>(string id) where T : class
		{
			return Env.play.reference.Get<T>(id);
		}

		/// <summary>
		/// Keeps the input order, so an Assert.Equal on the result checks the sequence and not just
		/// the set. It is internal so that the store tests can share it.
		/// </summary>
		internal static string[] Ids(IEnumerable<EntityRef> records)
		{
			return records.Select(r => (string)r.id).ToArray();
		}

		[Fact]
		public void Chapter_NeedsThePacksOfItsMissionsAndOfTheEnemiesAndGunsInTheirRooms()
		{
			// Hidden, extra-content and bot missions add neither their packs nor their rooms; enemies
			// count by navmesh when unassigned, by chapter (and navmesh, when they have one) otherwise.
			var harbor = Get<ChapterRef>("chapter_01");
			// The packs are sorted by string before comparing, so the check does not depend on the
			// order in which the chapter gathered them.
			Assert.Equal(new[] { "pack_chapter_harbor", "pack_drone_warehouse_scout", "pack_enemy_harbor_boss",
				"pack_enemy_harbor_thug", "pack_enemy_warehouse_guard", "pack_mission_harbor_arrival",
				"pack_mission_harbor_docks", "pack_mission_trial_sniper", "pack_rooms_harbor", "pack_sentry_harbor_turret" },
				harbor.packs.Select(p => (string)p).OrderBy(p => p));

			// With assigned enemies only, the chapter's enemies count whatever their navmesh, and no
			// others; guns still go by the room's navmesh.
			var refinery = Get<ChapterRef>("chapter_02");
			// Only these five packs are expected: an enemy outside the chapter's assigned list
			// adds nothing, even when its navmesh matches.
			Assert.Equal(new[] { "pack_chapter_refinery", "pack_enemy_refinery_elite", "pack_mission_refinery_tower",
				"pack_rooms_refinery", "pack_sentry_refinery_turret" }, refinery.packs.Select(p => (string)p).OrderBy(p => p));
		}

		[Fact]
		public void EnemyAppearance_KeepsTheCatalogueAndMakesEmptyIdsNull()
		{
			var thug = Get<EnemyAppearanceRef>("enemy_harbor_thug");
			Assert.Same(Env.play.reference, thug.reference);
			// An empty id in the raw data is exposed as a null interned string, not as an empty
			// one.
			Assert.True(thug.chapter_id.IsNull());
			Assert.Equal("navmesh_harbor", thug.navmesh_id);

			var boss = Get<EnemyAppearanceRef>("enemy_harbor_boss");
			// The boss has no navmesh, so its navmesh_id stays null, while its chapter id is kept.
			Assert.Null(boss.navmesh_id);
			Assert.Equal("chapter_01", (string)boss.chapter_id);
		}

		[Fact]
		public void Mission_IsLinkedToItsWaveSetsChapterLocationSetAndCurve()
		{
			var arrival = Get<MissionRef>("mission_harbor_arrival");
			// The wave sets keep the order in which the mission lists their ids.
			Assert.Equal(new[] { "waveset_harbor_dock_assault", "waveset_harbor_warehouse_assault" }, Ids(arrival.room_wave_sets));
			Assert.Same(Get<ChapterRef>("chapter_01"), arrival.chapter_ref);
			Assert.Same(Get<LocationRef>("location_harbor_docks"), arrival.location_ref);
			Assert.Same(Get<MissionsSetRef>("missionset_harbor"), arrival.missions_set_ref);
			Assert.Same(Get<CurveRef>("curve_damage_normal"), arrival.player_received_damage_curve_ref);
			Assert.False(arrival.IsElite);
			Assert.True(Get<MissionRef>("mission_refinery_tower").IsElite);

			// A boss mission becomes its chapter's boss; an obsolete mission is linked both ways.
			Assert.Same(Get<MissionRef>("mission_harbor_boss"), arrival.chapter_ref.bossMission);
			// The obsolete link is written on both missions: the old one is blocked by the new
			// one, and the new one blocks the old one.
			Assert.Equal(new[] { "mission_harbor_docks" }, Get<MissionRef>("mission_harbor_docks_old").blocking_completed_missions.Select(m => (string)m));
			Assert.Equal(new[] { "mission_harbor_docks_old" }, Get<MissionRef>("mission_harbor_docks").blocks_missions_if_completed.Select(m => (string)m));

			// A bot keeps its wave sets but links nothing else.
			var bot = Get<PVPWalledGardenBotRef>("bot_garden_rookie");
			// A bot is linked to its wave sets, but its chapter and icon stay null.
			Assert.Equal(new[] { "waveset_harbor_dock_assault" }, Ids(bot.room_wave_sets));
			Assert.Null(bot.chapter_ref);
			Assert.Null(bot.icon_ref);
		}

		[Fact]
		public void Mission_CacheReference_FailsOnAnUnknownWaveSetButSwallowsLaterFailures()
		{
			var unknownRoom = new MissionRef { id = "mission_test_lost", room_wave_set_ids = new List<InternedString> { "waveset_missing" } };
			// A wave-set id that is missing from the catalogue makes CacheReference throw
			// KeyNotFoundException to the caller.
			Assert.Throws<KeyNotFoundException>(() => unknownRoom.CacheReference(Env.play.reference));

			// The unknown obsolete mission stops the common data there: links before it stay, the
			// curve after it is not linked.
			var unknownObsolete = new MissionRef
			{
				id = "mission_test_obsolete",
				chapter_id = "chapter_01",
				missions_set_id = "missionset_harbor",
				obsolete_missions = new List<InternedString> { "mission_missing" },
				player_received_damage_curve_id = "curve_damage_normal",
			};
			// This call returns normally even though mission_missing is unknown; linking simply
			// stops at that point.
			unknownObsolete.CacheReference(Env.play.reference);
			Assert.Empty(unknownObsolete.room_wave_sets);
			Assert.Same(Get<MissionsSetRef>("missionset_harbor"), unknownObsolete.missions_set_ref);
			// The curve is linked after the obsolete missions, so it stays null once the obsolete
			// lookup has failed.
			Assert.Null(unknownObsolete.player_received_damage_curve_ref);
		}

		[Fact]
		public void Mission_Refresh_TakesRangeFromTheFirstWaveSetTrialWeaponFromItsOfferAndIconByTypeAndElite()
		{
			var arrival = Get<MissionRef>("mission_harbor_arrival");
			// The range comes from the mission's first wave set.
			Assert.Equal(RoomWaveSetRef.RoomSetType.ShortRange, arrival.GetMissionRoomSetType());
			Assert.Same(Get<MissionIconRef>("icon_mission_regular"), arrival.icon_ref);
			Assert.Null(arrival.weapon_trial_item);
			Assert.Equal("regular_LR", arrival.GetMissionTypeCode());
			Assert.Same(Get<MissionIconRef>("icon_mission_regular_elite"), Get<MissionRef>("mission_refinery_tower").icon_ref);
			Assert.Equal("boss", Get<MissionRef>("mission_harbor_boss").GetMissionTypeCode());

			var sniper = Get<MissionRef>("mission_trial_sniper");
			Assert.Equal(RoomWaveSetRef.RoomSetType.LongRange, sniper.GetMissionRoomSetType());
			// A trial mission takes its weapon from the store offer that points at it.
			Assert.Same(Get<StoreItemRef>("store_weapon_sniper_trial_01"), sniper.weapon_trial_item);
			Assert.Same(Get<MissionIconRef>("icon_mission_trial"), sniper.icon_ref);
			Assert.Equal("trial", sniper.GetMissionTypeCode());

			// The offer's store item is overridden; no icon is for elite trials.
			var heavy = Get<MissionRef>("mission_trial_heavy");
			// The segment override puts the tier-two store item in place of the offer's own, and
			// the icon is null because no icon exists for elite trials.
			Assert.Same(Get<StoreItemRef>("store_weapon_heavy_trial_02"), heavy.weapon_trial_item);
			Assert.Null(heavy.icon_ref);

			var unoffered = new MissionRef
			{
				id = "mission_test_unoffered",
				chapter_id = "chapter_01",
				mission_type = MissionType.trial,
				room_wave_set_ids = new List<InternedString> { "waveset_harbor_dock_trial" },
			};
			// CacheReference must run first so that the chapter and wave set are linked; Refresh
			// then finds no offer for this trial and throws.
			unoffered.CacheReference(Env.play.reference);
			Assert.Throws<InvalidOperationException>(() => unoffered.Refresh());
		}

		[Fact]
		public void Missions_SortByNumberWithinTheirSetOtherwiseByIdAndEqualById()
		{
			// Within a set, missions are sorted by their number, not by id.
			Assert.Equal(new[] { "mission_harbor_arrival", "mission_harbor_docks", "mission_harbor_boss" },
				Ids(Get<MissionsSetRef>("missionset_harbor").missions));

			var docks = Get<MissionRef>("mission_harbor_docks");
			// Missions from different sets compare by id: "mission_harbor_docks" sorts before
			// "mission_refinery_tower" because 'h' comes before 'r'.
			Assert.True(docks.CompareTo(Get<MissionRef>("mission_refinery_tower")) < 0);
			Assert.True(Get<MissionRef>("mission_trial_heavy").CompareTo(Get<MissionRef>("mission_trial_sniper")) < 0);
			// Comparing with a record that is not a mission gives 0.
			Assert.Equal(0, docks.CompareTo(Get<ChapterRef>("chapter_01")));

			// Equality and the hash go by id alone, so a bare record with the same id equals the
			// catalogue instance.
			var copy = new MissionRef { id = "mission_harbor_docks" };
			Assert.True(docks.Equals((object)copy));
			Assert.Equal(docks.GetHashCode(), copy.GetHashCode());
			// A record of another type never equals a mission, even with the same id.
			Assert.False(docks.Equals((object)new ChapterRef { id = "mission_harbor_docks" }));
			Assert.False(docks.Equals((object)Get<MissionRef>("mission_harbor_arrival")));
		}

		[Fact]
		public void RoomWaveSet_RangeFollowsTheFirstWeaponAndEqualityTheContent()
		{
			var dock = Get<RoomWaveSetRef>("waveset_harbor_dock_assault");
			var replay = Get<RoomWaveSetRef>("waveset_harbor_dock_replay");
			var trial = Get<RoomWaveSetRef>("waveset_harbor_dock_trial");
			Assert.Equal(RoomWaveSetRef.RoomSetType.ShortRange, dock.GetRoomSetType());
			Assert.Equal(RoomWaveSetRef.RoomSetType.LongRange, Get<RoomWaveSetRef>("waveset_harbor_vault_sniper").GetRoomSetType());
			Assert.Equal(new[] { CountableItemType.full_energy_recharger }, dock.GetAvailableConsumables());

			// Comparer compares content, not id, so two wave sets with different ids can be equal
			// and share a hash.
			Assert.True(RoomWaveSetRef.Comparer.Equals(dock, replay));
			Assert.Equal(RoomWaveSetRef.Comparer.GetHashCode(dock), RoomWaveSetRef.Comparer.GetHashCode(replay));
			Assert.False(RoomWaveSetRef.Comparer.Equals(dock, trial));
			// Distinct merges dock and replay, which leaves two of the three.
			Assert.Equal(2, new[] { dock, replay, trial }.Distinct(RoomWaveSetRef.Comparer).Count());
		}

		[Fact]
		public void PlayerLevels_SortByIndexAndLinkTheirRewards()
		{
			var levels = PlayerLevelRef.GetAllSorted(Env.play.reference);
			// level_player_10 comes last, so the sort uses the level index; an ordinal string sort
			// would have put it before level_player_2.
			Assert.Equal(new[] { "level_player_1", "level_player_2", "level_player_3", "level_player_4", "level_player_5", "level_player_6", "level_player_7", "level_player_8", "level_player_9", "level_player_10" }, Ids(levels));
			// levels[7] is level 8, which has no reward; levels[8] is level 9.
			Assert.Null(levels[7].level_reward);
			Assert.Same(Get<RewardRef>("reward_level_9"), levels[8].level_reward);
		}

		[Fact]
		public void LoadingHint_ParsesItsObjectiveAndFailsOnAnUnknownOne()
		{
			// The objective text is parsed into the enum during caching, and a record without one
			// keeps null.
			Assert.Equal(ObjectiveType.KillBossWithHeadshot, Get<LoadingHintRef>("hint_headshot_boss").mission_objective_parsed);
			Assert.Null(Get<LoadingHintRef>("hint_take_cover").mission_objective_parsed);

			var unknown = new LoadingHintRef { id = "hint_test_defuse", mission_objective = "DefuseBomb" };
			// An objective name that the enum does not define makes CacheReference throw
			// ArgumentException.
			Assert.Throws<ArgumentException>(() => unknown.CacheReference(Env.play.reference));
		}

		[Fact]
		public void PVPEvents_RankRewardsByScoreThenPlaceAndClanRewardsByPlace()
		{
			var weekly = Get<PVPEventRef>("event_pvp_weekly");
			// Score rewards come first with the higher score first, followed by place rewards
			// starting from first place.
			Assert.Equal(new[] { "reward_pvp_score_5000", "reward_pvp_score_1000", "reward_pvp_rank_1", "reward_pvp_rank_2_10" }, Ids(weekly.rewards));
			Assert.Equal(new[] { "reward_clan_rank_1", "reward_clan_rank_2_5" }, Ids(weekly.clanRewards));
			Assert.Same(Get<FacebookShareRef>("share_pvp_win"), weekly.facebookWinStory);
			Assert.Null(weekly.facebookWinStreakStory);
			// The spring cup holds no rewards of its own; its brackets hold them.
			Assert.Empty(Get<PVPEventRef>("event_pvp_spring_cup").rewards);

			Assert.Equal(new[] { "reward_pvp_rank_1", "reward_pvp_rank_2_10" }, Ids(Get<PVPEventBracketRef>("bracket_spring_bronze").rewards));
			Assert.Equal(new[] { "reward_pvp_score_5000", "reward_pvp_score_1000", "reward_pvp_rank_1" }, Ids(Get<PVPEventBracketRef>("bracket_spring_silver").rewards));
			var noRewards = new PVPEventBracketRef { id = "bracket_test_empty" };
			Assert.Throws<NullReferenceException>(() => noRewards.CacheReference(Env.play.reference));
		}

		[Fact]
		public void PVPDrops_TakeTheirDropGroupOverride()
		{
			// Tier 2 takes its drop group from an override, while tier 1 keeps its own group.
			Assert.Equal("dropgroup_pvp_t2_spring", Get<PVPDropRef>("drop_pvp_tier_2").Get_dropGroup_id());
			Assert.Equal("dropgroup_pvp_t1", Get<PVPDropRef>("drop_pvp_tier_1").Get_dropGroup_id());
		}
	}
}
