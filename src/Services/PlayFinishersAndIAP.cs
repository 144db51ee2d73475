/*
 * Extends the Play service with store-item lookup helpers, post-match handling and the in-app
 * purchase flow. CacheStoreItems builds an index of store items by item id, and
 * ReleaseStoreItemsCache drops it. The drone weapon listing turns each owned weapon instance into
 * its own store item. A finished mission or duel first reports analytics and then applies the
 * result through rules. It then shows a result dialog whose close starts an ActionSequence of
 * level-up and event-reward popups, each held on a signal, ending in FinalizeMission. PurchaseIAP
 * hands the purchase to netflow and routes each outcome to its own handler.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Zenmetor;
using Zenmetor.AOps;
using Zenmetor.AssetManagement;
using Zenmetor.AssetManagement.Authoring;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Facebook;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Displayers.NetworkPlayer;
using Zenmetor.ContractKiller3.Displayers.NetworkEnemy;
using Zenmetor.ContractKiller3.Displayers;
using Zenmetor.Localization;
using Zenmetor.StringInterning;

using UnityEngine;
namespace Services {
	public partial class Play : Service, IClanInventoryListener, IPlayRulesCallbackReceiver {
		/// <summary>
		/// Applies the new state to the local rules before the server call; the response callback
		/// is empty, so the server's answer is not acted on here.
		/// </summary>
		public void SetEliteModeTutorialState( EliteModeTutorialState newState ) {
			rules.SetEliteModeTutorialState( newState );
			Env.cgs.SendCmd_setEliteModeTutorialState( new Cmd_setEliteModeTutorialState.Request.Parameters() { state=newState }, ( Cmd_setEliteModeTutorialState.Response response ) => { } );
		}

		public void IncentivizedRateMe() {
			rules.IncentivizedRateMe();
			// The callback is null, so nothing runs when the server responds.
			Env.cgs.SendCmd_incentivizedRateMe( new Cmd_incentivizedRateMe.Request.Parameters(), null );
		}
		
		
		public void ReleaseStoreItemsCache() {
			// Only clears the field; CacheStoreItems must run again to rebuild the index.
			_storeItemByItemId = null;
		}

		/// <summary>
		/// Maps each item id either to a single StoreItemRef or, when several store items sell the
		/// same item, to a List of them, so readers must check which type a value holds. Example: A
		/// and B both with item.id "x" turn the "x" entry from A into List{A, B}, and a third C is
		/// appended to that list. Null entries are skipped.
		/// </summary>
		public void CacheStoreItems() {
			var cache = new Dictionary<InternedString, object>();
			List<StoreItemRef> storeItems = reference.GetAll<StoreItemRef>();
			for( int i = 0; i < storeItems.Count; i++ ) {
				StoreItemRef item = storeItems[i];
				if( item != null ) {
					string itemId = item.item.id;
					if( !cache.ContainsKey( itemId ) ) {
						cache.Add( item.item.id, item );
					} else {
						object o = cache[item.item.id];
						List<StoreItemRef> items;
						// The first duplicate finds a single ref and replaces it with a two-slot
						// list holding it; later duplicates find the list already there and reuse
						// it.
						StoreItemRef itemRef = o as StoreItemRef;
						if( itemRef != null ) {
							items = new List<StoreItemRef>(2);
							items.Add(itemRef);
						} else {
							items = (List<StoreItemRef>)o;
						}
						
						items.Add( item );
						cache[item.item.id] = items;
					}
				}
			}

			// Assigned only after the loop, so the field never holds a partly built dictionary.
			_storeItemByItemId = cache;
		}
		
		/// <summary>
		/// Coroutine that appends to result one per-instance store item for each owned drone weapon
		/// of the given type, in inventory order. Weapons whose id is missing from the reference
		/// data, or maps to something other than a SupportDroneWeaponRef, are skipped.
		/// </summary>
		private IEnumerator CreateInventoryForEquippedDroneWeaponsByTypeRoutine( DroneWeaponType weapon_type, List<StoreItemRef> result ) {
			List<SupportDroneWeaponData64> ownedPlayerWeapons = Env.play.rules.gameState.Inventory.GetSupportDroneWeapons();
			yield return null;	// let upper level to call creation
			Dictionary<InternedString, EntityRef> refDict = Env.play.reference.GetRefDict<SupportDroneWeaponRef>();
			
			for( int i = 0; i < ownedPlayerWeapons.Count; ++i ) {
				// Yields a frame after every 100 weapons (at indices 100, 200, …); index 0 never
				// yields.
				if( i > 0 && i%100 == 0 ) {
					yield return null;
				}
			
				var weaponData = ownedPlayerWeapons[i];	
				SupportDroneWeaponRef weapon = null;
				EntityRef entity = null;
				// The assignment inside the condition sets weapon only when the entry exists and
				// casts to SupportDroneWeaponRef; the empty branch lets that case fall through to
				// the type check.
				if( refDict.TryGetValue( new InternedString( weaponData.Id ), out entity ) && ( weapon = entity as SupportDroneWeaponRef ) != null ) {
				} else {
					// ignore unknown weapon
					continue;
				}
				
				if( weapon.weapon_type != weapon_type ) {
					//ignore weapon from other types
					continue;
				}
				
				// The base store item supplies the display and price fields copied into the
				// per-instance ref.
				var storeItem = GetStoreItemFor( weapon );
				
				result.Add( CreateStoreItemRefForInventorySDWeapon( weaponData, weapon, storeItem ) );	
			}			
		}
		
		/// <summary>
		/// The returned operation runs the routine on Env.coroutineStarter and yields the same list
		/// the routine fills, so the list is complete only once the routine has ended.
		/// </summary>
		public IFunc<List<StoreItemRef>> CreateInventoryForEquippedDroneWeaponsByType( DroneWeaponType weapon_type ) {
			List<StoreItemRef> result = new List<StoreItemRef>();
			
			return UnityOperations.FromRoutine( CreateInventoryForEquippedDroneWeaponsByTypeRoutine( weapon_type, result ), Env.coroutineStarter )
				.ToFunc( _ => result );
		}

		//create a special store item ref for an inventory weapon which is unique, for comparison purposes
		public StoreItemRef CreateStoreItemRefForInventorySDWeapon( SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item ) {
			// Passing null makes the overload look up the base store item through GetStoreItemFor.
			return CreateStoreItemRefForInventorySDWeapon( weaponData, item, null );
		}

		//create a special store item ref for an inventory weapon which is unique, for comparison purposes
		public StoreItemRef CreateStoreItemRefForInventorySDWeapon( SupportDroneWeaponData64 weaponData, SupportDroneWeaponRef item, StoreItemRef baseStoreItemRef ) {
			if (baseStoreItemRef == null) {
				baseStoreItemRef = GetStoreItemFor( item );
			}
			StoreItemRef sir = new StoreItemRef();
			
			sir.inventoryIndex = weaponData.Inventory_index;
			
			// The id is the base id plus the inventory index. For example, base "drone_gun" with
			// index 7 gives "drone_gun_inventory_index_7", so two copies of the same weapon get
			// distinct ids.
			sir.id = new InternedString( baseStoreItemRef.id + "_inventory_index_" + weaponData.Inventory_index.ToString() );
			sir.item_id = item.id;
			sir.amount = baseStoreItemRef.amount;
			// The price currency comes from GetSCCurrency rather than from the base item.
			sir.mainPriceCurrency = Env.play.rules.GetCurrencyRules().GetSCCurrency().id;
			
			// From here on, badge, category, icon, lid, ordering and reference fields are copied
			// unchanged from the base item.
			sir.badge_color = baseStoreItemRef.badge_color; 
			sir.badge_text_color = baseStoreItemRef.badge_text_color; 
			sir.category_badge_color = baseStoreItemRef.category_badge_color; 
			sir.category_badge_text_color = baseStoreItemRef.category_badge_text_color; 
			sir.category_id = baseStoreItemRef.category_id; 
			sir.disable_auto_sorting = baseStoreItemRef.disable_auto_sorting; 
			sir.icon_large_path = baseStoreItemRef.icon_large_path; 
			sir.icon_pack_id = baseStoreItemRef.icon_pack_id; 
			sir.icon_small_path = baseStoreItemRef.icon_small_path; 
			sir.lid = baseStoreItemRef.lid; 
			sir.lid_amounts = baseStoreItemRef.lid_amounts; 
			sir.lid_badge_text = baseStoreItemRef.lid_badge_text; 
			sir.lid_box_badge_text = baseStoreItemRef.lid_box_badge_text; 
			sir.lid_category_badge_text = baseStoreItemRef.lid_category_badge_text; 
			sir.lid_craft_badge_text = baseStoreItemRef.lid_craft_badge_text; 
			sir.lid_info = baseStoreItemRef.lid_info; 
			sir.lid_store_badge_text = baseStoreItemRef.lid_store_badge_text; 
			sir.order = baseStoreItemRef.order; 
			sir.pack_id = baseStoreItemRef.pack_id; 
			sir.priority = baseStoreItemRef.priority; 
			sir.recipe_id = baseStoreItemRef.recipe_id; 
			sir.refClass = baseStoreItemRef.refClass; 
			sir.reference = baseStoreItemRef.reference; 
			sir.visibility = baseStoreItemRef.visibility; 
			
			// Refresh runs after every field is set, so it sees the final values.
			sir.Refresh();
			
			return sir;
		}

		#region Mission and duel finishers and post-actions.
		/// <summary>
		/// Runs when the server confirms a mission finish. It hides the wait modal, clears the
		/// gameplay flag and reports analytics, then continues into ProcessFinishMission.
		/// </summary>
		private void OnFinishMissionCommandComplete( Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage ) {
			DialogWait.HideModal();
			
			Env.flags.Reset( EnvFlags.GameplayRunning );
			// Queued tutorial analytics are processed here only when the current quality setting
			// has disableRuntimeAnalytics set.
			if( Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics ) {
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}
			MissionRef playedMission = reference.Get<MissionRef>( rules.gameState.LastPlayedMissionID );
			// For bot PVP missions, a win sets the opponent VP to one below its rating, and the
			// player's VP reward comes from the mission rewards for this result.
			if ( playedMission is PVPWalledGardenBotRef ) {
				if ( response.win ) {
					Analytics.Calculator.SetOpponentVP( Analytics.Calculator.GetOpponentRating() - 1 );
				}

				Analytics.Calculator.SetPlayerPVP_VPReward( rules.GetRewardsForMission( playedMission, response.win ).vp );
			}
			Env.gameAnalytics.PROG__MISSION_ENDED( response.win, playedMission is PVPWalledGardenBotRef );
			Env.upsight.analytic.GAMEPLAY__MISSION_FINISH( response.win, playedMission is PVPWalledGardenBotRef, _lastDuelOpponentStats );
			// Cleared after the analytics calls, leaving no PVP reward set on the calculator
			// afterwards.
			Analytics.Calculator.SetPlayerPVPReward( null );

			PrototypeGame.Mission = null;
			
			// Session stats and the promotional placements run only outside a tutorial. Placements
			// are queued for the next GUI pass on the first win, the first loss and the third loss
			// of a session.
			if( Env.tutorial == null ) {
				UpdateMissionSessionStats( response.win );
				if( response.win ) {
					if( IsFirstWinMissionSession() ) {
						Env.playhaven.SetNextPlayhavenOnGUI( () => {
							Env.playhaven.MissionSuccess( playedMission.id, 1 );
							
						} );
					}
				} else {
					if( IsFirstLoseMissionSession() ) {
						Env.playhaven.SetNextPlayhavenOnGUI( () => {
							Env.playhaven.MissionFailure( playedMission.id, 1 );
						} );
					} else if( IsThirdLoseMissionSession() ) {
						Env.playhaven.SetNextPlayhavenOnGUI( () => {
							Env.playhaven.MissionFailure( playedMission.id, 3 );
						} );
					}
				}
			}
			
			bool isWalledGardenBot = playedMission is PVPWalledGardenBotRef;
            // Bot missions process the result only after the mail leaderboards sync; other
            // missions go straight on.
            if( isWalledGardenBot ) {
                Env.SyncMailLeaderboards( () => { ProcessFinishMission( response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot ); } );
			} else {
				ProcessFinishMission( response, isOfferVideoAvailable, armorSufferedDamage, isWalledGardenBot );
			}
		}
		
		/// <summary>
		/// Duels always count as PVP in analytics. The reward is set on the calculator for the two
		/// analytics calls and then cleared.
		/// </summary>
		private void OnFinishDuelCommandComplete( Cmd_finishDuel.Response response, bool isOfferVideoAvailable, float armorSufferedDamage ) {
			if ( response.reward.Win ) {
				Analytics.Calculator.SetOpponentVP( Analytics.Calculator.GetOpponentRating() - 1 );
			}

			Analytics.Calculator.SetPlayerPVPReward( response.reward );
			Env.gameAnalytics.PROG__MISSION_ENDED( response.reward.Win, true );
			Env.upsight.analytic.GAMEPLAY__MISSION_FINISH( response.reward.Win, true, _lastDuelOpponentStats );
			Analytics.Calculator.SetPlayerPVPReward( null );
			// no call to Env.gameAnalytics.tutorial.TryProcessQueue here since we should continue playing
			
			PrototypeGame.Mission = null;
			
			// Duel results are always processed inside the leaderboard sync callback.
			Env.SyncMailLeaderboards( () => { ProcessFinishDuel( isOfferVideoAvailable, armorSufferedDamage, response ); } );
		}
		
		/// <summary>
		/// Saves the level and AP before rules.FinishMission changes them, so the level-up and AP
		/// gained can be worked out afterwards. The result dialog's close starts actionSeq: the
		/// level-up dialogs or ResultDialogClosed, then the PVP event popup, then the bracket event
		/// popup, then FinalizeMission.
		/// </summary>
		void ProcessFinishMission( Cmd_finishMission.Response response, bool isOfferVideoAvailable, float armorSufferedDamage, bool isWalledGarden ) {
			// A null or empty rewardId leaves reward null; the bracket step then passes 0.
			RewardRef reward = !string.IsNullOrEmpty( response.rewardId ) ? reference.Find<RewardRef>( response.rewardId ) : null;
			
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if( response.dropped_store_items != null && response.dropped_store_items.Count > 0 ) {
				response.dropped_store_items.ForEach(( string i ) => {
					// Dropped ids without a matching StoreItemRef are left out of the list given
					// to rules.
					StoreItemRef item = reference.Get<StoreItemRef>( i );
					if( item != null )
						droppedItems.Add( item );
				} );
			}
			
			int oldLevel = rules.GetPlayerLevel();
			int oldBP = rules.gameState.bracketEventPoints;
			int oldAP = rules.gameState.AP;
			RewardData rewardData = rules.CreateRewardDataFromRewardRef( response.win, reward );
			rules.FinishMission( response.win, isOfferVideoAvailable, response.serverTime, response.rewardId, droppedItems );
			ScoreReporter.ReportScore();	
			
			int level = rules.GetPlayerLevel();

			rules.SetArmorSufferedDamageAfterMission( armorSufferedDamage );
			// Example: level 9 before and 10 after sets isPlayerLvlUp, and the reward for level 10
			// is fetched.
			bool isPlayerLvlUp = level > oldLevel;

			ActionSequence actionSeq = new ActionSequence();
			if ( isPlayerLvlUp ) {
				RewardRef levelupRewardRef = rules.GetLevelUpReward( level );
				// The signal holds the sequence until the level-up dialog chain calls FireSignal.
				ActionSignal nextTappedFinishedSignal = new ActionSignal();
				ActionCall finishOpening = new ActionCall( () => {
					ProcessLevelUpDialogs( levelupRewardRef, level, nextTappedFinishedSignal.FireSignal );
				});
				actionSeq.Add( finishOpening );
				actionSeq.Add( nextTappedFinishedSignal );
			} else {
				ActionCall finishOpening = new ActionCall( () => {
					GameMessenger.Get<MessageGame>().Send( MessageGame.Type.ResultDialogClosed );                    
				} );
				actionSeq.Add( finishOpening );
			}

			ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPScoreEventPopup = new ActionCall( () => {
				// The AP gained is the difference from the value saved before FinishMission; for
				// example, 120 before and 150 now passes 30.
				ProcessPVPEventScoreReward( rules.gameState.AP - oldAP, checkPVPEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPScoreEventPopup );
			actionSeq.Add( checkPVPEventScoreFinishedSignal );

			ActionSignal checkPVPBracketEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPBracketScoreEventPopup = new ActionCall( () => {
				// The bracket step uses the reward's vp, or 0 when there is no reward.
				ProcessPVPBracketEventScoreReward( reward == null ? 0 : reward.vp, checkPVPBracketEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPBracketScoreEventPopup );
			actionSeq.Add( checkPVPBracketEventScoreFinishedSignal );
			
			actionSeq.OnFinish += (GameAction g) => {
				FinalizeMission();
			};
			
			// Bot missions show the PVP result dialog and count as PVP completions; all others use
			// the PVE dialog. Either dialog receives actionSeq.Start to run the follow-up steps.
			if ( isWalledGarden ) {
				Env.upsight.analytic.IncreasePVPCompletedCount();
				ResultPVPDialog.CreateFromDuel( new ResultPVPDialog.ResultDialogData() {
					reward = rewardData,
					droppedItems = response.dropped_store_items,
					opponentStats = _lastDuelOpponentStats
				}, actionSeq.Start);
			}
			else {
				Env.upsight.analytic.IncreasePVECompletedCount();
				ResultPVEDialog.Create( response.win, reward, response.dropped_store_items, actionSeq.Start );
			
			}
			
		}

		/// <summary>
		/// Asks rules for event rewards in the range from the old AP to the current AP and shows
		/// them sorted by score, highest first.
		/// </summary>
		private void ProcessPVPEventScoreReward( long apWon, System.Action onFinish ) {
			int currentAP = rules.gameState.AP;
			// Clamped at 0: with 30 current and 50 won, the old value is 0 rather than -20.
			int oldAP = Mathf.Max( currentAP - (int)apWon, 0 );
			List<PVPEventRewardRef> rewards = rules.GetCurrentEventScoreReward( oldAP, currentAP );
			rewards.Sort( ( PVPEventRewardRef o1, PVPEventRewardRef o2 ) => {
				return o2.score.CompareTo( o1.score );
			} );
			if ( rewards.Count > 0 ) {
				// Only the highest-score popup carries onFinish; the remaining popups get no
				// callback.
				PVPEventRewardDialog.CreatePopupsForReward( rewards[0], null, onFinish, EventType.PVPEvent );
				for( int i = 1; i < rewards.Count; i++ ) {
					PVPEventRewardDialog.CreatePopupsForReward( rewards[i], null, null, EventType.PVPEvent );
				}
			} else {
				// With no rewards, onFinish still runs, one frame later, so the waiting signal in
				// the caller's sequence fires.
				ActionSequence actionSeq = new ActionSequence();
				actionSeq.Add( new ActionWait1Frame() );//wait 1 frame, otherwise DialogManager.IsShowingDialog() still returns true.
				actionSeq.Add( new ActionCall( () => {
					LangUtils.InvokeEvent( onFinish );
				}));
				actionSeq.Start();
			}
		}

		/// <summary>
		/// Same flow as ProcessPVPEventScoreReward, but it reads bracketEventPoints and uses the
		/// bracket reward list and the PVPBracketEvent type; bpWon is clamped at 0 the same way.
		/// </summary>
		private void ProcessPVPBracketEventScoreReward( long bpWon, System.Action onFinish ) {
			int currentBP = rules.gameState.bracketEventPoints;
			int oldBP = Mathf.Max( currentBP - (int)bpWon, 0 );
			List<PVPEventRewardRef> rewards = rules.GetCurrentBracketEventScoreReward( oldBP, currentBP );
			rewards.Sort( ( PVPEventRewardRef o1, PVPEventRewardRef o2 ) => {
				return o2.score.CompareTo( o1.score );
			} );
			if ( rewards.Count > 0 ) {
				PVPEventRewardDialog.CreatePopupsForReward( rewards[0], null, onFinish, EventType.PVPBracketEvent );
				for( int i = 1; i < rewards.Count; i++ ) {
					PVPEventRewardDialog.CreatePopupsForReward( rewards[i], null, null, EventType.PVPBracketEvent );
				}
			} else {
				ActionSequence actionSeq = new ActionSequence();
				actionSeq.Add( new ActionWait1Frame() );//wait 1 frame, otherwise DialogManager.IsShowingDialog() still returns true.
				actionSeq.Add( new ActionCall( () => {
					LangUtils.InvokeEvent( onFinish );
				}));
				actionSeq.Start();
			}
		}
		
		/// <summary>
		/// Duel counterpart of ProcessFinishMission. It applies the server reward through
		/// rules.FinishDuel and shows the real-PVP result dialog, whose close starts the same
		/// level-up and event-reward sequence. The AP and bracket gains come straight from the
		/// server reward rather than from a before-and-after difference.
		/// </summary>
		void ProcessFinishDuel( bool isOfferVideoAvailable, float armorSufferedDamage, Cmd_finishDuel.Response response ) {
			// The brag data uses the active duel's opponent id, read before FinishDuel is applied.
			rules.SetBragData( response.mailId, rules.gameState.ActiveDuelData.opponentId, false );
			
			Env.flags.Reset( EnvFlags.GameplayRunning );
			if( Env.qualitySettings.Quality.currentQuality.disableRuntimeAnalytics ) {
				Env.gameAnalytics.tutorial.TryProcessQueue();
			}
			// The level is read before FinishDuel so that a level-up can be detected after it.
			int oldLevel = rules.GetPlayerLevel();
			
			List<StoreItemRef> droppedItems = new List<StoreItemRef>();
			if( response.dropped_store_items != null && response.dropped_store_items.Count > 0 ) {
				response.dropped_store_items.ForEach(( string i ) => {
					StoreItemRef item = reference.Get<StoreItemRef>( i );
					if( item != null )
						droppedItems.Add( item );
				} );
			}
			rules.FinishDuel( response.reward, isOfferVideoAvailable, response.serverTime, droppedItems );
			// The win streak is read after FinishDuel has been applied.
			Env.upsight.analytic.UpdatePVPWinStreak( rules.gameState.consecutiveWinsRegularPVP );
			Env.upsight.analytic.IncreasePVPCompletedCount();
			ScoreReporter.ReportScore();
			
			int level = rules.GetPlayerLevel();

			rules.SetArmorSufferedDamageAfterMission( armorSufferedDamage );
			bool isPlayerLvlUp = level > oldLevel;

			ActionSequence actionSeq = new ActionSequence();
			if ( isPlayerLvlUp ) {
				RewardRef levelupRewardRef = rules.GetLevelUpReward( level );
				ActionSignal nextTappedFinishedSignal = new ActionSignal();
				ActionCall finishOpening = new ActionCall( () => {
					ProcessLevelUpDialogs( levelupRewardRef, level, nextTappedFinishedSignal.FireSignal );
				});
				actionSeq.Add( finishOpening );
				actionSeq.Add( nextTappedFinishedSignal );
			} else {
				RewardRef levelupRewardRef = rules.GetLevelUpReward( level );
				ActionCall finishOpening = new ActionCall( () => {
					GameMessenger.Get<MessageGame>().Send( MessageGame.Type.ResultDialogClosed );                    
				} );
				actionSeq.Add( finishOpening );
			}

			ActionSignal checkPVPEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPScoreEventPopup = new ActionCall( () => {
				ProcessPVPEventScoreReward( response.reward.AP, checkPVPEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPScoreEventPopup );
			actionSeq.Add( checkPVPEventScoreFinishedSignal );

			ActionSignal checkPVPBracketEventScoreFinishedSignal = new ActionSignal();
			ActionCall checkPVPBracketScoreEventPopup = new ActionCall( () => {
				ProcessPVPBracketEventScoreReward( response.reward.VictoryPoints, checkPVPBracketEventScoreFinishedSignal.FireSignal );
			});
			actionSeq.Add( checkPVPBracketScoreEventPopup );
			actionSeq.Add( checkPVPBracketEventScoreFinishedSignal );
			
			actionSeq.OnFinish += (GameAction g) => {
				FinalizeMission();
			};
			
			ResultPVPDialog.CreateFromDuel( new ResultPVPDialog.ResultDialogData() {
				reward = response.reward,
				droppedItems = response.dropped_store_items,
				isRealPvp = true,
				opponentStats = _lastDuelOpponentStats
			}, actionSeq.Start);
		}
		
		/// <summary>
		/// Reports the level achievement and shows the level-up dialog. When that dialog closes, a
		/// share dialog opens, and onComplete runs once sharing ends, whether it succeeded or not.
		/// Only a successful share is logged as a brag.
		/// </summary>
		private void ProcessLevelUpDialogs( RewardRef levelUpReward, int level, Action onComplete ) {
			GameMessenger.Get<MessageGame>().Send( MessageGame.Type.ResultDialogClosed );
			GameMessenger.Get<MessageGame>().Send( MessageGame.Type.LevelUpDialogOpened );
			Env.achievements.Process( AchievementType.GainLevel, rules.GetPlayerLevel().ToString() );
			Env.achievements.Flush();
                    
			// The milestone is recorded only outside a tutorial.
			if( !TutorialProps.InProgress ) {
				Env.upsight.RecordMilestone( UpsightClient.Milestone.LEVEL_UP );
			}
			LevelUpDialog.Create( level, levelUpReward, () => {
				Env.fb.ShareWithDialog( ShareAdapter.ShareLevelUp( level ), ( bool success ) => {
					GameMessenger.Get<MessageGame>().Send( MessageGame.Type.LevelUpDialogClosed );
					LangUtils.InvokeEvent( onComplete );
					if( success ) {
						Env.gameAnalytics.SOC_FB_BRAG( Zenmetor.ZenmetorAnalytic.Facebook.BragType.LevelUp );
					}
				} );
			});
		}
		
		/// <summary>
		/// Last step of the post-match flow. It shows the loading screen and waits one frame, then
		/// sends LevelFinished and, outside a tutorial, records the mission-complete milestone.
		/// </summary>
		private void FinalizeMission() {
			LoadingScreen.ShowDefaultLoading();
			new ActionSequence(
				new ActionWait1Frame(),
				new ActionCall( () => {
						// update UI
						GameMessenger.Get<MessageGame>().Send( MessageGame.Type.LevelFinished );
						if( !TutorialProps.InProgress ) {
							Env.upsight.RecordMilestone( UpsightClient.Milestone.MISSION_COMPLETE );
						}
				} ) 
			).Start();
		}
		#endregion
		#region Purchase IAP

		/// <summary>
		/// Shows a story dialog with the localized title and message, and runs the given action
		/// when it closes.
		/// </summary>
		private void Show3CPopupWindow( Action onWindowClosedAction ) {
			StoryDialog popupWindow = StoryDialog.Create(Strings.GetString("LID_3C_POPUP_TITLE"), Strings.GetString("LID_3C_POPUP_MESSAGE") );
			popupWindow.SetOnCloseAction( onWindowClosedAction );
		}

		/// <summary>
		/// Logs the click, turns off the netflow auto-resolver and shows the wait modal, then runs
		/// an IAPPurchase operation. On success the modal is hidden and onSucceededAction runs.
		/// Cancel, parental denial and transaction failure each go to their own handler.
		/// </summary>
		public void PurchaseIAP( IAPRef iapRef, bool fromVgp, Action onSucceededAction, Action onEndPurchaseAction = null ) {
			// The item name is resolved before the purchase starts so the failure handlers can use
			// it.
			StoreItemRef itemRequestRef = Env.play.reference.Get<StoreItemRef>( iapRef.Get_store_item_id() );
			string itemName = Env.play.GetLocalizedName( itemRequestRef );
			
			Analytics.IAPContext analyticsContext = new Analytics.IAPContext() {
				iap = iapRef
				,origin = Analytics.IAPContext.Origin.STORE
			};
			Env.gameAnalytics.IAPS__PURCHASE_CLICKED( analyticsContext );
			Env.netflow.DisableAutoResolver();
			DialogWait.ShowModal();
			
			Env.netflow.ExecuteOperation( new IAPPurchase( iapRef ) {
				OnSucceed = () => {
					OnIAPSucceeded();
					LangUtils.InvokeEvent( onSucceededAction );
				},
				OnValidationQueued = ( Cmd validationCmd ) => {
					// Only these three validation command types get a response handler, and each
					// handler leads to OnValidationResponseRecieved.
					if( validationCmd is Cmd_validateIAP ) {
						( validationCmd as Cmd_validateIAP ).OnResponse += ( IAPResponse r ) => {
							OnValidationResponseRecieved( r, fromVgp, onEndPurchaseAction );
						};
					} else if( validationCmd is Cmd_IAPValidateGVS ) {
						( validationCmd as Cmd_IAPValidateGVS ).OnResponse += ( IAPResponse r ) => {
							OnValidationResponseRecieved( r, fromVgp, onEndPurchaseAction );
						};
					} else if( validationCmd is Cmd_IAPValidateGSS ) {
						( validationCmd as Cmd_IAPValidateGSS ).OnResponse += ( GSSIAPResponse r ) => {
							OnValidationResponseRecieved( r, fromVgp, onEndPurchaseAction );
						};
					}
				},
				OnCanceled = () => {
					OnPurchaiseCanceled( itemName, fromVgp, analyticsContext, onEndPurchaseAction );
				},
				OnDeniedByParentalControl = () => {
					OnPurchaiseDeniedByParentalControl( itemName, fromVgp, analyticsContext, onEndPurchaseAction );
				},
				OnTransactionFailed = ( int errCode ) => {
					OnPurchaiseTransactionFailed( errCode, itemName, fromVgp, analyticsContext, onEndPurchaseAction );
				}
			});
		}
		
		private void OnIAPSucceeded() {
			DialogWait.HideModal();
		}
		
		/// <summary>
		/// The response content is not inspected; the caller's action and EndPurchaise run for any
		/// validation response.
		/// </summary>
		private void OnValidationResponseRecieved( IAPResponse response, bool fromVgp, Action onEndPurchaseAction ) {
			LangUtils.InvokeEvent( onEndPurchaseAction );
			
			EndPurchaise();
		}
		
		/// <summary>
		/// Reports revenue to both analytics services; the USD revenue call runs only when the
		/// context carries an IAP ref.
		/// </summary>
		public void EndValidationIAP( IAPRef iapRef, Analytics.IAPContext analyticsContext ) {
			Env.gameAnalytics.TrackRevenue( analyticsContext );
			Env.upsight.analytic.ECONOMY__IAP_BUY( analyticsContext );
			
			if ( analyticsContext.iap != null ) {
				Env.helpShift.TrackRevenueInUSD( analyticsContext.iap.Get_default_price() );
			}
		}

		private void OnPurchaiseCanceled( string itemName, bool fromVgp, Analytics.IAPContext analyticsContext, Action onEndPurchaseAction ) {
			// Returns early unless the play state is loaded and the game has started; in that case
			// onEndPurchaseAction, EndPurchaise and the cancel analytics are all skipped.
			if( !Env.flags.Has(EnvFlags.PlayStateLoaded) || !Env.flags.Has( EnvFlags.GameStarted ) ) {
				return;
			}
			LangUtils.InvokeEvent( onEndPurchaseAction );
			EndPurchaise();
			Env.gameAnalytics.IAPS__PURCHASE_CANCELED( analyticsContext );
		}
		#endregion
	}
}
