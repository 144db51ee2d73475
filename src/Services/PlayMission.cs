using System;
using System.Collections.Generic;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;
using Zenmetor.StringInterning;

namespace Services
{
	/// <summary>
	/// Play's part for what Play.cs, PlayFinishersAndIAP.cs and PlaySubscriptions.cs call and do not
	/// hold: the store-item cache, the tier coefficients of a price, the mission's start, the mission
	/// and duel finishers with the session's mission results, and the end of an IAP purchase.
	/// </summary>
	public partial class Play : Service
	{
		/// <summary>
		/// Item id to its store item, or to a list of them when several sell it (CacheStoreItems).
		/// </summary>
		private Dictionary<InternedString, object> _storeItemByItemId;

		private readonly EvolvedWeaponEffectId _evolvedWeaponEffect;

		/// <summary>
		/// The opponent of the last duel, as the result dialogs show it.
		/// </summary>
		private OpponentStatsPVP _lastDuelOpponentStats;

		// The missions won and lost since the game started.
		private int _sessionWins;
		private int _sessionLosses;
		private bool _lastMissionWon;

		public Play()
		{
			_evolvedWeaponEffect = new EvolvedWeaponEffectId(this);
		}

		/// <summary>
		/// The effect of evolved weapons: the catalogue's common value "evolved_weapon_effect".
		/// </summary>
		private class EvolvedWeaponEffectId
		{
			private readonly Play _play;

			public EvolvedWeaponEffectId(Play play)
			{
				_play = play;
			}

			public InternedString Get()
			{
				return new InternedString(_play.reference.GetCommonValue<string>("evolved_weapon_effect", null));
			}
		}

		/// <summary>
		/// The coefficients of the item's tier when it has one; the lowest tier's otherwise.
		/// </summary>
		public TierCoefficientsRef GetTierCoeffForItem(StoreItemRef item)
		{
			return GetTierCoeffForItemFuse(item == null ? null : item.item);
		}

		public TierCoefficientsRef GetTierCoeffForItemFuse(EntityRef item)
		{
			var tierRef = item as ITierRef;
			return rules.GetCoeffsByTier(tierRef == null ? 1f : tierRef.tier);
		}

		public string GetLocalizedName(StoreItemRef item)
		{
			return Strings.GetString(item.Get_lid());
		}

		#region Mission and duel finishers

		/// <summary>
		/// Sends the end of the mission last played; the reply is applied through the rules and
		/// opens the result dialog, a refused one ends the level. A wait is shown until the reply.
		/// Whether it was completed (a refused one was not) is kept for the rate-me.
		/// </summary>
		public void FinishMission(bool win, bool isOfferVideoAvailable, float armorSufferedDamage)
		{
			Env.staticData.LastMissionCompleted = win;
			DialogWait.ShowModal();
			Env.cgs.SendCmd_finishMission(new Cmd_finishMission.Request.Parameters
			{
				missionId = rules.gameState.LastPlayedMissionID,
				win = win
			}, response =>
			{
				if (response.IsOK)
					OnFinishMissionCommandComplete(response, isOfferVideoAvailable, armorSufferedDamage);
				else
				{
					DialogWait.HideModal();
					Env.staticData.LastMissionCompleted = false;
					OnFinishRefused();
				}
			});
		}

		/// <summary>
		/// Starts the mission: it becomes the active and the last played one, and its level loads.
		/// </summary>
		public void StartMission(string missionId)
		{
			rules.gameState.ActiveMissionID = rules.gameState.LastPlayedMissionID = missionId;
			PrototypeGame.Mission = new Mission { Ref = reference.Get<MissionRef>(missionId) };
			LevelLoader.Load();
		}

		/// <summary>
		/// Starts the day's next challenge against the player whose profile is shown: while the
		/// day has challenges left it counts one, makes the player the active duel's opponent,
		/// keeps the strongest of their equipped sniper and assault powers for the result and
		/// loads the duel on the room wave sets of the opponent's base room set.
		/// </summary>
		public void TryStartChallenge(IUserProfileData profile, zenmetor.Telbeto.PlayerInfo player, int level, long vp, float baseTier, string mailId, int clanLevel)
		{
			rules.UpdateChallengesDay(Env.serverTime.UtcNow, Env.serverTime.UtcNow);
			if (rules.gameState.PlayerData.ChallengesTodayCount >= rules.consts.challengePerDay)
				return;
			rules.gameState.PlayerData.ChallengesTodayCount++;
			rules.gameState.ActiveDuelData = new DuelData { opponentId = player.playerId, opponentRoomSetId = profile.GetBaseRoomSetId() };
			var stats = new OpponentStatsPVP();
			foreach (var weaponId in profile.GetEquippedWeaponsIds())
			{
				var weapon = reference.Find<PlayerWeaponRef>(weaponId);
				long power = profile.GetEquippedWeaponPower(weaponId);
				if (weapon != null && weapon.Get_type() == WeaponType.Sniper)
					stats.sniperPower = Math.Max(stats.sniperPower, power);
				else if (weapon != null && weapon.Get_type() == WeaponType.Assault)
					stats.assaultPower = Math.Max(stats.assaultPower, power);
			}
			_lastDuelOpponentStats = stats;
			var roomSet = reference.Get<BaseRoomSetRef>(rules.gameState.ActiveDuelData.opponentRoomSetId);
			PrototypeGame.Mission = new Mission
			{
				Ref = new MissionRef { id = roomSet.id, room_wave_sets = roomSet.room_wave_set_ids.ConvertAll(waveSetId => reference.Get<RoomWaveSetRef>(waveSetId)) },
				pvpBossData = new PVPBossData { drone_data = profile.GetDroneData() },
				IsChallenge = true
			};
			LevelLoader.Load();
		}

		/// <summary>
		/// Sends the end of the duel being fought; the reply is applied through the rules and
		/// opens the result dialog, a refused one ends the level.
		/// </summary>
		public void FinishDuel(bool win, bool isOfferVideoAvailable, float armorSufferedDamage)
		{
			Env.cgs.SendCmd_finishDuel(new Cmd_finishDuel.Request.Parameters
			{
				opponentId = rules.gameState.ActiveDuelData.opponentId,
				win = win
			}, response =>
			{
				if (response.IsOK)
					OnFinishDuelCommandComplete(response, isOfferVideoAvailable, armorSufferedDamage);
				else
					OnFinishRefused();
			});
		}

		/// <summary>
		/// A refused end gives nothing, as a refused claim of gifts gives nothing, and the game goes
		/// on: the gameplay stops and the level is finished, back to the menu.
		/// </summary>
		private void OnFinishRefused()
		{
			Env.flags.Reset(EnvFlags.GameplayRunning);
			PrototypeGame.Mission = null;
			FinalizeMission();
		}

		private void UpdateMissionSessionStats(bool win)
		{
			_lastMissionWon = win;
			if (win)
				_sessionWins++;
			else
				_sessionLosses++;
		}

		private bool IsFirstWinMissionSession()
		{
			return _lastMissionWon && _sessionWins == 1;
		}

		private bool IsFirstLoseMissionSession()
		{
			return !_lastMissionWon && _sessionLosses == 1;
		}

		private bool IsThirdLoseMissionSession()
		{
			return !_lastMissionWon && _sessionLosses == 3;
		}

		#endregion

		#region End of an IAP purchase

		/// <summary>
		/// Closes the purchase that PurchaseIAP opened: the wait goes and the auto-resolver is on
		/// again.
		/// </summary>
		public void EndPurchaise()
		{
			DialogWait.HideModal();
			Env.netflow.EnableAutoResolver();
		}

		/// <summary>
		/// Gives the player the IAP's store item and reward pack, as the server has given them on
		/// validation, and tells the subscribers.
		/// </summary>
		public void AddPurchaisedIAP(IAPRef iap)
		{
			rules.AddPurchasedIAP(iap);
			GameMessenger.Get<MessageIAPPurchaised>().Send();
		}

		private void OnPurchaiseDeniedByParentalControl(string itemName, bool fromVgp, Analytics.IAPContext analyticsContext, Action onEndPurchaseAction)
		{
			LangUtils.InvokeEvent(onEndPurchaseAction);
			EndPurchaise();
		}

		private void OnPurchaiseTransactionFailed(int errorCode, string itemName, bool fromVgp, Analytics.IAPContext analyticsContext, Action onEndPurchaseAction)
		{
			LangUtils.InvokeEvent(onEndPurchaseAction);
			EndPurchaise();
		}

		#endregion
	}
}
