/*
 * Builds a gameplay level from the current mission's room wave sets while a loading screen is up.
 * The static entry points unload content packs and switch scenes. Load also sets a static flag so
 * that the loader in the next scene takes its wave sets from the mission. In that scene, Start
 * subscribes to two load messages, keeps the object alive across scene loads and runs
 * LoadingCoroutine. The coroutine loads packs, the nav mesh and rooms, then links them and fills
 * them with units in a fixed order. When both the player-loaded and gameplay-loaded messages have
 * arrived, CheckLoadCompletion destroys the loader and hands the loading screen its completion
 * callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Zenmetor.StringInterning;
using Zenmetor.CommandLine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Crittercism;

namespace Zenmetor.ContractKiller3
{
    public partial class LevelLoader : MonoBehaviour, GameplayLoadedMessage.ISubscriber, PlayerLoadedMessage.ISubscriber
    {
        /// <summary>
        /// Static so the value set by Load survives the scene switch into the loader scene's
        /// instance; in this code only Load sets it, and only to true.
        /// </summary>
        private static bool _startedFromLoad;
        private bool _playerLoaded;
        private bool _gameplayLoaded;
        private const string LOADER_SCENE_NAME = "LevelLoader";

        public static void Load()
        {
			// The scene switch is passed to the strategy's Show as a callback rather than run
			// directly, so the flag, unloading and scene load happen through the loading screen.
			ILoadingScreenStrategy strategy = new LoadingScreenStrategyGame();
			strategy.Show(
				() =>
				{
	                // Must be set before the scene load so that LoadingCoroutine in the new scene
	                // copies the mission's room wave sets.
	                _startedFromLoad = true;
	                // Unloads packs and notifies the screens manager before the current scene is
	                // replaced.
	                OnLoadLevel();
	                // Leaves a breadcrumb with the scene name just before the load, in the same
	                // format LoadMenu uses.
	                Env.crittercism.LeaveBreadcrumb(string.Format("load_level:{0}", Env.props.SKU.Runtime.LOADER_SceneName));
	                Application.LoadLevel(Env.props.SKU.Runtime.LOADER_SceneName);
				});
        }

        public static void LoadMenu()
        {
            OnLoadLevel();
            Env.crittercism.LeaveBreadcrumb(string.Format("load_level:{0}", Env.props.SKU.Runtime.MENU_SceneName));
            Application.LoadLevel(Env.props.SKU.Runtime.MENU_SceneName);

        }

        public static void LoadBoot()
        {
            OnLoadLevel();
            // Index 0 is the first scene in the build list; pack unloading still runs first, as
            // with the other loads.
            Application.LoadLevel(0);
        }

        public static void PrepareGameplay()
        {
            Utils.LoadAndInstantiate("Gameplay/Prefabs/GameplayController");
        }

        public static void LoadMusic()
        {
            // The music prefab path comes from reference data under a fixed key, not from a
            // constant.
            Utils.LoadAndInstantiate(Env.play.reference.GetString("emotion_music_prefab_path"));
        }

        protected void Start()
        {
            // Both flags start false because completion needs both messages, and they may arrive
            // in either order.
            _playerLoaded = _gameplayLoaded = false;
            GameMessenger.Get<PlayerLoadedMessage>().Subscribe(this);
            GameMessenger.Get<GameplayLoadedMessage>().Subscribe(this);
            // Keeps the loader alive through the additive room loads until CheckLoadCompletion
            // destroys it.
            DontDestroyOnLoad(this);
			// Sent before the coroutine starts, so listeners hear that loading started before any
			// unloading or room work begins.
			GameMessenger.Get<GameplayLoadStartedMessage>().Send();
            StartCoroutine(LoadingCoroutine());
        }

        private void OnDestroy()
        {
            // Pairs with the subscriptions in Start, so the messenger keeps no reference to a
            // destroyed loader.
            GameMessenger.Get<PlayerLoadedMessage>().Unsubscribe(this);
            GameMessenger.Get<GameplayLoadedMessage>().Unsubscribe(this);
        }

        public void OnPlayerLoaded()
        {
            _playerLoaded = true;
            CheckLoadCompletion();
        }

        public void OnGameplayLoaded()
        {
            _gameplayLoaded = true;
            CheckLoadCompletion();
        }

        /// <summary>
        /// Given to the loading screen as its completion callback; it hides the screen, announces
        /// the loaded level, then waits three frames before unloading unused assets.
        /// </summary>
        private void OnLoadingScreenSkipped()
        {
			LoadingScreen.Hide();
            GameMessenger.Get<LevelLoadedMessage>().Send();
            DelayedCall.ExecuteAfterFrames(() =>
            {
                Resources.UnloadUnusedAssets();
            }, 3);
        }

        private static void OnLoadLevel()
        {
            // Temporary packs are unloaded first, then a general pack unload, then unused packs,
            // all before the scene changes.
            Env.dlc.dlc.UnloadTemporarilyLoadedPacks();
            Env.dlc.dlc.TryUnloadPacks();
            Env.dlc.dlc.TryUnloadUnusedPacks();
            // The null check lets these loads run when no screens manager instance exists.
            if (ScreensManager.Instance != null)
            {
                ScreensManager.Instance.OnLoadLevel();
            }
        }

        private void CheckLoadCompletion()
        {
            // Both flags must be set; for example, if the player message comes first, only
            // _playerLoaded is true and nothing happens until the gameplay message arrives.
            if (_playerLoaded && _gameplayLoaded)
            {
                Debug.Log("loading complete");
                // Unity defers Destroy until the end of the frame, so the LoadComplete call below
                // still runs; OnDestroy then removes the subscriptions.
                Destroy(gameObject);
                LoadingScreen.LoadComplete(OnLoadingScreenSkipped);
            }
        }

        private IEnumerator LoadingCoroutine()
        {
            // Resource unloading for gameplay finishes before any mission data is read or rooms
            // are loaded.
            yield return StartCoroutine(Env.resourcesManager.UnloadForGameplay());

            PrototypeGame.RecordLevelLoadStart();

            List<RoomWaveSetRef> waveSets = null;

            if (_startedFromLoad)
            {
                // Copied into a new list so that the RemoveRange below does not change the
                // mission's reference list.
                waveSets = new List<RoomWaveSetRef>(PrototypeGame.Mission.Ref.room_wave_sets);
            }
            else
            {
                // for debug menu
                Singleton loader = Singleton.Instance;
            }
            
            // Counts as low end only when quality settings exist and the current quality asks for
            // a simplified gameplay environment.
            bool isLowEnd = Env.qualitySettings != null && Env.qualitySettings.Quality.currentQuality.simplifiedGameplayEnvironment;
            bool emModeTicketUsed = PrototypeGame.Mission.IsEndless && PrototypeGame.Mission.ticket != null;
            // simple gameplay env probably is low end device, fifo wont work
            // if ticket exists we restore all rooms wont use the unique rooms (tutorials)
            // (we can remove unique rooms for low end devices, but this causes the room logic to crash)
            if ((isLowEnd || emModeTicketUsed) && PrototypeGame.Mission.Ref.unique_rooms_count > 0)
            {
                // Drops the leading unique rooms; for example, with unique_rooms_count 2 and wave
                // sets [A,B,C,D], the list becomes [C,D] and the mission's unique count becomes 0.
                waveSets.RemoveRange(0, PrototypeGame.Mission.Ref.unique_rooms_count);
                PrototypeGame.Mission.uniqueRoomsCount = 0;
            }
            else
            {
                // Keeps every wave set; LinkRooms later treats the first uniqueRoomsCount rooms of
                // an endless mission as unique.
                PrototypeGame.Mission.uniqueRoomsCount = PrototypeGame.Mission.Ref.unique_rooms_count;
            }
            
            // The appearance overrides are computed once and passed to both pack loading and
            // UnitsPool.Init.
            var enemyOverrides = GetEnemiesAppearanceOverrides();
            yield return StartCoroutine(PrepareAvailableUpsightCVA());
            yield return StartCoroutine(LoadNeededPacksCoroutine(waveSets, enemyOverrides));
            // Only one nav mesh name is chosen from all the wave sets' rooms, and it is loaded
            // before any room.
            string navMesh = GetNavMesh(Env.play.reference, waveSets);
            Navigation.Load(navMesh);

            // Rooms load in wave-set order; the following steps find them by name in
            // Level.Instance.Rooms, with a frame yield between each step.
            LoadRooms(waveSets);

            yield return null;

            // Runs before LinkRooms, so specialist node sets already carry the standard names when
            // rooms are set up, and a frame passes for the destroyed sets to go away.
            UpdateRoomsForSpecialUnits(waveSets);

            yield return null;

            LinkRooms(waveSets);

            // Each room is checked for static batching before the unit pool is set up and the
            // rooms are batched.
            foreach (Room room in Level.Instance.Rooms)
            {
                StaticBatchChecker.Check(room.gameObject);
            }

            // The pool gets the chosen nav mesh, the mission chapter, the quality flag for varied
            // AI appearances and the appearance overrides.
            Level.Instance.UnitsPool.Init(navMesh, PrototypeGame.Mission.Ref.chapter_id, Env.qualitySettings.Quality.currentQuality.AIDifferentAppearances, Env.play.reference, enemyOverrides);
           
            foreach (Room room in Level.Instance.Rooms)
            {
                RoomBatcher.Batch(room);
            }
            
            // Waits for the end of the frame after batching and before doors and navigation pivots
            // are set.
            yield return YieldWaiters.WaitForEndOfFrame;
            
            SpawnRoomDoors();
            FillRoomsNavigationPivots();

            // The pivots have already been read, so non-endless missions release navigation here;
            // endless missions keep it loaded.
            if (!PrototypeGame.Mission.IsEndless)
            {
                Navigation.Release();
            }

            // Joins the player path between neighbouring rooms after doors and pivots exist, then
            // waits for the end of the frame.
            ConnectRoomsPlayerNodes();
            yield return YieldWaiters.WaitForEndOfFrame;

            // Specialists are placed only after rooms are linked and spawn actions exist.
            AddSpecialUnits();

            OverrideUnits();

            // Unit prefetching spreads over frames, one room per frame.
            yield return StartCoroutine(PrefetchUnits());

            foreach (Room room in Level.Instance.Rooms)
            {
                // Every room is left inactive when loading ends.
                room.gameObject.SetActive(false);
            }

            // Music, the gameplay controller and the shadow blobs are instantiated last, after
            // time scale is reset.
            LoadMusic();
            PrepareGameplay();
            Env.playTime.ResetTimeScale();
            Utils.LoadAndInstantiate("Effects/Prefabs/ShadowBlobs");
        }

        /// <summary>
        /// Gives each mission specialist at most one specialist spawn action. Actions are ordered
        /// by the frontline of their first node, and units by power, strongest first. Each unit
        /// takes the first remaining action that accepts its enemy class, and that action is then
        /// removed. For example, robots of power 5 and 3 and two robot actions at frontlines 1 and
        /// 2 give power 5 to frontline 1 and power 3 to frontline 2. Any exception is logged as
        /// handled and swallowed, so loading continues.
        /// </summary>
        void AddSpecialUnits()
        {
            try
            {
                Dictionary<string, DefensiveUnitRef> specialUnits = PrototypeGame.Mission.GetEnemySpecialists();
                if (specialUnits == null || specialUnits.Count == 0)
                {
                    return;
                }
                //get all rooms with robot/mecha/android spawnning actions. but not the one spawning enemies by direct ids
                List<SS.Action_Spawn> rooms_spawn_spec = new List<SS.Action_Spawn>();
                for (int i = 0; i < Level.Instance.Rooms.Count; i++)
                {
                    Room r = Level.Instance.Rooms[i];
                    for (int j = 0; j < r.allSpawnActions.Length; j++)
                    {
                        if (r.allSpawnActions[j] is SS.Action_SpawnSpecialistsByTypeOnNodes || r.allSpawnActions[j] is SS.Action_SpawnSpecialistsByTypeOnSet)
                        {
                            // Actions without spawn nodes are skipped, so the sort below can
                            // safely read node [0].
                            if (r.allSpawnActions[j].GetSpawnNodes().Count > 0)
                            {
                                rooms_spawn_spec.Add(r.allSpawnActions[j]);
                            }
                        }
                    }
                }
                if (rooms_spawn_spec.Count == 0)
                {
                    return;
                }
                // Ascending order, so the action whose first node has the lowest frontline value
                // is tried first.
                rooms_spawn_spec = rooms_spawn_spec.OrderBy(s => s.GetSpawnNodes()[0].Frontline).ToList();

                List<DefensiveUnitRef> spec_units = new List<DefensiveUnitRef>();
                //first get list of specialized bots. there may be several of same type
                foreach (KeyValuePair<string, DefensiveUnitRef> keyValuePair in specialUnits)
                {
                    // Only the dictionary keys are used; each key is looked up again in reference
                    // data and the dictionary's values are ignored.
                    spec_units.Add(Env.play.reference.Get<DefensiveUnitRef>(keyValuePair.Key));
                }

                //shuffle spec bots, since we are going to duplicate them randomly across box rooms
                Utils.Shuffle(spec_units);

                //sort them by power, would like strongers bots in front of line and less stronger bots in next lines to balance the difficulty
                foreach (DefensiveUnitRef dUnit in spec_units.OrderByDescending(u => PrototypeGame.Mission.GetTemplateRef(u).power))
                {
                    // The enemy class comes from the mission's template for the unit, not from the
                    // unit reference itself.
                    StringInterning.InternedString eClass = PrototypeGame.Mission.GetTemplateRef(dUnit).enemyClass;
                    // Find returns the first remaining action in frontline order whose classes
                    // contain this class; a unit with no match is not placed.
                    var action = rooms_spawn_spec.Find(s => s.GetEnemyClasses().Contains(eClass));
                    if (action != null)
                    {
                        if (action is SS.Action_SpawnSpecialistsByTypeOnSet)
                        {
                            (action as SS.Action_SpawnSpecialistsByTypeOnSet).AddEnemy(dUnit.id);
                            // Removing the action means each action receives at most one
                            // specialist.
                            rooms_spawn_spec.Remove(action);
                        }
                        else if (action is SS.Action_SpawnSpecialistsByTypeOnNodes)
                        {
                            (action as SS.Action_SpawnSpecialistsByTypeOnNodes).AddEnemy(dUnit.id);
                            rooms_spawn_spec.Remove(action);
                        }
                    }
                }
                spec_units.Clear();
                rooms_spawn_spec.Clear();
            }
            catch (System.Exception x)
            {
                Zenmetor.Crittercism.Crittercism.LogHandledException(x);
            }
        }

        void OverrideUnits()
        {
            List<string> predefinedEnemyOverrides = null;
            if (predefinedEnemyOverrides == null || predefinedEnemyOverrides.Count == 0)
            {
                return;
            }
            List<SS.Action_Spawn> actionsWithEnemyClasses = new List<SS.Action_Spawn>();
            foreach (Room room in Level.Instance.Rooms)
            {
                actionsWithEnemyClasses.AddRange(room.allSpawnActions);
            }
            List<string> allEnemiesClasses = new List<string>();
            foreach (SS.Action_Spawn spawn in actionsWithEnemyClasses)
            {
                allEnemiesClasses.AddRange(spawn.GetEnemyClasses());
            }

            List<DefensiveUnitRef> enemies = predefinedEnemyOverrides.ConvertAll(
                (u) => Env.play.reference.Get<DefensiveUnitRef>(u));

            foreach (DefensiveUnitRef enemy in enemies.OrderBy((e) => allEnemiesClasses.Count((c) => c == PrototypeGame.Mission.GetTemplateRef(e).enemyClass)))
            {
                StringInterning.InternedString eClass = PrototypeGame.Mission.GetTemplateRef(enemy).enemyClass;
                foreach (SS.Action_Spawn action in actionsWithEnemyClasses)
                {
                    int index = action.GetEnemyClasses().IndexOf(eClass);
                    if (index >= 0)
                    {
                        action.OverrideEnemy(enemy.id, index);
                        actionsWithEnemyClasses.Remove(action);
                        break;
                    }
                }
            }

            actionsWithEnemyClasses.Clear();
            actionsWithEnemyClasses = null;
            enemies.Clear();
            enemies = null;
            allEnemiesClasses.Clear();
            allEnemiesClasses = null;
        }

        /// <summary>
        /// Caches the enemy types of every spawn action in the pool, yielding at the end of each
        /// room's frame.
        /// </summary>
        IEnumerator PrefetchUnits()
        {
            foreach (Room room in Level.Instance.Rooms)
            {
                foreach (SS.Action_Spawn spawn in room.allSpawnActions)
                {
                    Level.Instance.UnitsPool.CacheUnits(spawn.GetEnemyTypes());
                }
                yield return YieldWaiters.WaitForEndOfFrame;
            }
        }

        /// <summary>
        /// One additive load per wave set, in list order; a room that appears in several wave sets
        /// is loaded once for each.
        /// </summary>
        void LoadRooms( List<RoomWaveSetRef> waveSets )
        {
            foreach (var room_ws in waveSets)
            {
                Room.LoadAdditive(room_ws.Room);
            }
        }

        /// <summary>
        /// Maps every enemy appearance that shares the opponent skin appearance's tag to that skin
        /// appearance, keyed by appearance id. For example, if appearances A and B share the tag of
        /// skin appearance S, the result is {A:S, B:S}, plus S:S when S itself is listed. With no
        /// opponent skin, or a skin without an appearance, the result is empty.
        /// </summary>
        Dictionary<StringInterning.InternedString, EnemyAppearanceRef> GetEnemiesAppearanceOverrides()
        {
            var result = new Dictionary<StringInterning.InternedString, EnemyAppearanceRef>();
            if (!string.IsNullOrEmpty(PrototypeGame.Mission.OpponentSkinId))
            {
                PlayerBodySkinRef skinRef = Env.play.reference.Get<PlayerBodySkinRef>(PrototypeGame.Mission.OpponentSkinId);
                if (!StringInterning.InternedString.IsNullOrEmpty(skinRef.skinAppearance))
                {
                    EnemyAppearanceRef skinEnemyAppearance = Env.play.reference.Get<EnemyAppearanceRef>(skinRef.skinAppearance);
                    var replacedAppearanceRefs =
                        from ea in Env.play.reference.GetAll<EnemyAppearanceRef>()
                        where ea.enemy_appearance_tag == skinEnemyAppearance.enemy_appearance_tag
                        select ea;
                    foreach (EnemyAppearanceRef replacedApearance in replacedAppearanceRefs)
                    {
                        result.Add(replacedApearance.id, skinEnemyAppearance);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the rewarded-video offers that fit this mission and records one milestone per
        /// offer, yielding a frame after each.
        /// </summary>
        IEnumerator PrepareAvailableUpsightCVA()
        {
            bool pvpDuel = PrototypeGame.Mission.IsPVP;
            // Counts as PvE only when the mission is not PvP, not a clan war duel and not a
            // challenge, so at most one of pvpDuel and pve is true.
            bool pve = !PrototypeGame.Mission.IsPVP && !PrototypeGame.Mission.IsClanWarDuel && !PrototypeGame.Mission.IsChallenge;
            if (!pvpDuel && !pve)
            {
                yield break;
            }
            if (pvpDuel && TutorialProps.InProgress)
            {
                yield break;
            }

            MissionRef mission = PrototypeGame.Mission.Ref;
            // Walled-garden bot missions and missions with block_cva get no offers.
            if (mission is PVPWalledGardenBotRef || mission != null && mission.block_cva)
            {
                yield break;
            }

            List<CVAOfferRef> allOffers = new List<CVAOfferRef>();

            // Set by exactly one of the branches below, since the checks above leave either PvE or
            // a PvP duel.
            CVAMapType mapType = default(CVAMapType);

            if (pve)
            {
                // CVAMissionDoubleRewardRef
                IEnumerable<CVAOfferRef> doubleRewardCVA =
					from CVAMissionDoubleRewardRef of in Env.play.reference.GetAll<CVAMissionDoubleRewardRef>()
					where !string.IsNullOrEmpty(of.upsightMilestone) && (string.IsNullOrEmpty(of.missionTypes) || of.missionTypes.Contains(mission.mission_type.ToString())) && Env.play.rules.GetWatchdogItem(of.id) == null
					select (CVAOfferRef)of;

                // Double-reward offers need a milestone and no existing watchdog item; they match
                // any mission type when missionTypes is empty, otherwise when it contains this
                // mission's type name.
                allOffers.AddRange(doubleRewardCVA);

                CVAMapType tempMapType;
                if (mission.GetMissionRoomSetType() == RoomWaveSetRef.RoomSetType.ShortRange)
                {
                    tempMapType = CVAMapType.ShortRangePVERoomSet;
                }
                else
                {
                    tempMapType = CVAMapType.LongRangePVERoomSet;
                }

                // Combines the PvE mission flag with the range of the mission's room set.
                mapType = CVAMapType.PVEMission | tempMapType;
            }

            if (pvpDuel)
            {

                // Energy offers are added only when the player has no energy bars left.
                if (Env.play.rules.gameState.PlayerData.EnergyBars == 0)
                {
                    // The revive variant is used while the full-energy offer has not been viewed;
                    // after that, the plain full-energy type is used.
                    CVAEnergyEventType energyEventType = !Env.play.rules.gameState.isFullEngergyCVAViewed ? CVAEnergyEventType.FullEnergyRevive : CVAEnergyEventType.FullEnergy;
                    IEnumerable<CVAOfferRef> energyCVA =
                        from CVAEnergyRewardRef of in Env.play.reference.GetAll<CVAEnergyRewardRef>()
                        where !string.IsNullOrEmpty(of.upsightMilestone) && of.energyEventType == energyEventType && Env.play.rules.GetWatchdogItem(of.id) == null
                        select (CVAOfferRef)of;
                    allOffers.AddRange(energyCVA);
                }

                // CVAMissionRewardRef
                Game.Server.DuelData duelData = Env.play.rules.gameState.ActiveDuelData;
                BaseRoomSetRef roomSet = duelData == null ? null : Env.play.reference.Get<BaseRoomSetRef>(duelData.opponentRoomSetId);
                // A missing duel or room set is treated as short range.
                bool shortRange = roomSet == null || roomSet.GetMissionRoomSetType() == RoomWaveSetRef.RoomSetType.ShortRange;

                CVAMapType tempMapType = shortRange ? CVAMapType.ShortRangePVEDuel : CVAMapType.LongRangePVEDuel;

                mapType = CVAMapType.PVPDuel | tempMapType;
            }
            // A mission reward offer matches when its map type shares at least one set bit with
            // mapType, and it still needs a milestone and no watchdog item.
            IEnumerable<CVAOfferRef> missionCVA =
                from CVAMissionRewardRef of in Env.play.reference.GetAll<CVAMissionRewardRef>()
                where !string.IsNullOrEmpty(of.upsightMilestone) && (of.mapType & mapType) != 0 && Env.play.rules.GetWatchdogItem(of.id) == null
                select (CVAOfferRef)of;

            allOffers.AddRange(missionCVA);

            foreach (CVAOfferRef offer in allOffers)
            {
                if (string.IsNullOrEmpty(offer.upsightMilestone))
                {
                    continue;
                }
                // Milestones are recorded in the order the offers were added: double reward, then
                // energy, then mission rewards.
                Env.upsight.RecordMilestone(offer.upsightMilestone);
                yield return null;
            }

            yield return null;
        }

        /// <summary>
        /// For each wave set, finds its room among the rooms not yet matched, so repeated room
        /// names map to successive room instances. If the room has a node set named NodeSet plus
        /// the postfix, that set takes the plain name and the standard set is destroyed. For
        /// example, with the default postfix "_robot", the set "set1_robot" becomes "set1" and the
        /// old "set1" is destroyed.
        /// </summary>
        void UpdateRoomsForSpecialUnits(List<RoomWaveSetRef> waveSets)
        {
            Dictionary<string, DefensiveUnitRef> specialUnits = PrototypeGame.Mission.GetEnemySpecialists();
            if (specialUnits == null || specialUnits.Count == 0) // no special bot to spawn in this mission
            {
                return;
            }
            // The postfix comes from reference data and defaults to "_robot".
            string postfix = Env.play.reference.GetStringOrDefault("specialists_set_postfix", "_robot");

            List<Room> unvisitedRooms = new List<Room>(Level.Instance.Rooms);
            for (int i = 0; i < waveSets.Count; i++)
            {
                RoomWaveSetRef roomID = waveSets[i];
                Room room = unvisitedRooms.Find(r => r.name.Equals(roomID.Room));
                if (room == null)
                {
                    continue;
                }
                UnitNodesSet[] nodeSets = room.GetComponentsInChildren<UnitNodesSet>();
                UnitNodesSet setWithStandardEnemies = null;
                UnitNodesSet setWithSpecialists = null;
                for (int j = 0; j < nodeSets.Length; j++)
                {
                    if (nodeSets[j].name == roomID.NodeSet)
                    {
                        setWithStandardEnemies = nodeSets[j];
                    }
                    else if (nodeSets[j].name == roomID.NodeSet + postfix)
                    {
                        setWithSpecialists = nodeSets[j];
                    }
                }
                if (setWithSpecialists != null)
                {
                    setWithSpecialists.name = roomID.NodeSet;
                    if (setWithStandardEnemies != null)
                    {
                        Destroy(setWithStandardEnemies.gameObject);
                    }
                }
                // Removing the matched room keeps a later wave set with the same room name from
                // matching the same instance.
                unvisitedRooms.Remove(room);
            }

        }

        /// <summary>
        /// Sets up each wave set's room in list order and chains each room to the one before it.
        /// </summary>
        void LinkRooms(List<RoomWaveSetRef> waveSets)
        {
            List<Room> unvisitedRooms = new List<Room>(Level.Instance.Rooms);
            Room prevRoom = null;
            for (int i = 0; i < waveSets.Count; i++)
            {
                RoomWaveSetRef roomID = waveSets[i];
                // Matches by name among unused rooms, the same way UpdateRoomsForSpecialUnits
                // does, so both walks pair wave sets with the same room instances.
                Room room = unvisitedRooms.Find(r => r.name.Equals(roomID.Room));

                room.Setup(roomID);

                bool isRoomUnique = true;
                if (PrototypeGame.Mission.IsEndless)
                {
                    // In endless missions only the first uniqueRoomsCount rooms are unique; for
                    // example, a count of 2 marks indexes 0 and 1, and a count of 0 marks none.
                    // Other missions mark every room unique.
                    isRoomUnique = i < PrototypeGame.Mission.uniqueRoomsCount;
                }
                room.Init(isRoomUnique);

                if (prevRoom != null)
                {
                    // Connected after Setup and Init, so the room is fully set up before it is
                    // linked to its predecessor.
                    room.ConnectTo(prevRoom);
                }
                unvisitedRooms.Remove(room);
                prevRoom = room;
            }
        }

        /// <summary>
        /// Walks Level.Instance.Rooms in their list order and joins each room's start player node
        /// to the previous room's finish node.
        /// </summary>
        void ConnectRoomsPlayerNodes()
        {
            Room prevRoom = null;
            foreach (var room in Level.Instance.Rooms)
            {
                // The Unity object's bool conversion treats a destroyed or missing room as false.
                if (prevRoom)
                {
                    UnitNode finishNode = prevRoom.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Finish));
                    if (finishNode.Links.Count > 0)
                    {
                        // If the finish node already links onward, the connection starts from its
                        // first linked node instead.
                        finishNode = finishNode.Links[0].LinkedNode;
                    }
                    UnitNode.Connect(finishNode, room.Nodes.Get(new NodePlayerTypeSpecification(PlayerNode.NodeType.Start)));

                    // The first link of the connecting node is set not to use the nav mesh.
                    finishNode.Links[0].UseNavMesh = false;
                }
                prevRoom = room;
            }
        }

        static UnitNode FindLastTransitionalNode(UnitNode node)
        {
            while (node.Links.Count > 0)
            {
                UnitNode linked = node.Links[0].LinkedNode;
                if (linked.IsTransitional)
                {
                    node = linked;
                }
                else
                {
                    break;
                }
            }
            return node;
        }

        void SpawnRoomDoors()
        {
            foreach (var room in Level.Instance.Rooms)
            {
                room.SpawnDoors();
            }
        }

        /// <summary>
        /// Each room gets its pivot from the loaded navigation by room name, so this must run
        /// before Navigation.Release.
        /// </summary>
        void FillRoomsNavigationPivots()
        {
            foreach (var room in Level.Instance.Rooms)
            {
                room.SetNavigationPivot(Navigation.GetPivotForRoom(room.name));
            }
        }

        /// <summary>
        /// Collects distinct nav mesh names in wave-set order and returns only the first. For
        /// example, rooms with ["m1"] and ["m2","m1"] give [m1,m2], and m1 is returned. With no
        /// names at all, the indexer throws ArgumentOutOfRangeException.
        /// </summary>
        static string GetNavMesh(IReference reference, List<RoomWaveSetRef> waveSets)
        {
            List<string> navMeshes = new List<string>();
            foreach (RoomWaveSetRef ws in waveSets)
            {
                RoomRef roomRef = reference.Get<RoomRef>(ws.Room);
                foreach (string navMeshName in roomRef.GetNavMeshes())
                {
                    if (!navMeshes.Contains(navMeshName))
                    {
                        navMeshes.Add(navMeshName);
                    }
                }
            }
            return navMeshes[0];
        }
    }
}
