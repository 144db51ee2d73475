// Part of the game's server stand-in: the server the client talks to (Env.cgs), with the player's
// state as the server keeps it.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.AOps.Coroutines;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.PlayerAccounts;
using Zenmetor.JSON;
using Telbeto = zenmetor.Telbeto.Telbeto;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// Each command is answered on a later frame (while Telbeto is connected), in the order sent,
	/// with the server's time (DateTime.UtcNow). The server applies the game's rules to its own
	/// state (a PlayRules over it) where it has them; a request those rules refuse (an
	/// InvalidOperationException) is answered "ERROR" and changes nothing. Commands whose rules the
	/// server does not have yet answer "OK" with the request echoed and change nothing.
	/// </summary>
	public class GameServerClient
	{
		public const string OK = "OK";
		public const string ERROR = "ERROR";
		public const string INITIAL_STATE_ID = "initial";

		private static readonly TimeSpan SubscriptionPeriod = TimeSpan.FromDays(30);

		private IReference _reference;
		private readonly ICoroutineRunner _coroutines;
		private readonly HashSet<string> _receipts = new HashSet<string>();
		private DateTime _now;

		public PlayRules rules { get; private set; }

		public GameState state
		{
			get { return rules.gameState; }
		}

		/// <summary>
		/// A new player's server, answering from a coroutine starter of its own.
		/// </summary>
		public GameServerClient(IReference reference)
			: this(reference, new CoroutineStarter(), null)
		{
		}

		/// <summary>
		/// state null: a new player's state.
		/// </summary>
		public GameServerClient(IReference reference, ICoroutineRunner coroutines, GameState state)
		{
			_reference = reference;
			_coroutines = coroutines;
			rules = new PlayRules(reference, new StoreRules(), state ?? CreateInitialState(reference));
		}

		/// <summary>
		/// A new player's state from the catalogue's GameStateRef "initial": its currencies, level, energy,
		/// weapons, body skins and base unit set as held items (the player weapons, the first skin
		/// and the base unit set also equipped), the upgrades on their items, weapons or the base (an id that is no UpgradeRef is held as an item, as a bought one is), consumables as
		/// counts, completed missions and tutorial step; its xp is experience on top of the level,
		/// its supply_count the supply's vault currency.
		/// </summary>
		public static GameState CreateInitialState(IReference reference)
		{
			var initial = reference.Get<GameStateRef>(INITIAL_STATE_ID);
			var state = new GameState { version = GameStateVersioning.VERSION_6_0_0 };
			state.PlayerData.Level = Math.Max(1, initial.level);
			state.PlayerData.LevelPercent = initial.level_percent / 100f;
			state.PlayerData.EnergyBars = initial.pvp_energy;
			foreach (var currency in initial.currencies)
				state.currencies[currency.currencyId] = currency.amount;
			state.currencies[CurrencyRules.THIRD_CURRENCY] = initial.supply_count;

			var inventory = state.Inventory;
			inventory.items.AddRange(initial.GetWeapons());
			inventory.items.AddRange(initial.GetBodySkins());
			inventory.equippedWeapons.AddRange(initial.GetWeapons().Where(w => reference.Find<PlayerWeaponRef>(w) != null));
			inventory.equippedBodySkin = initial.GetBodySkins().FirstOrDefault();
			if (!string.IsNullOrEmpty(initial.base_unit_set))
			{
				inventory.items.Add(initial.base_unit_set);
				inventory.equippedBaseUnitSet = initial.base_unit_set;
			}
			foreach (var weapon in initial.GetWeaponUpgrades())
			{
				foreach (var upgradeId in weapon.Value)
				{
					var upgrade = reference.Find<UpgradeRef>(upgradeId);
					if (upgrade != null)
						inventory.ChangeUpgrade(weapon.Key, upgrade.parameter_id, upgradeId);
					else
						inventory.items.Add(upgradeId);
				}
			}
			foreach (var consumable in initial.GetConsumables())
				inventory.AddCount(consumable, initial.GetConsumableCount(consumable));

			state.PlayerData.CompletedMissions.UnionWith(initial.GetCompletedMissions());
			TutorialData.Step step;
			if (Enum.TryParse(initial.tutorial_step, true, out step))
				state.TutorialData.step = step;
			new PlayRules(reference, new StoreRules(), state).AddExperience(initial.xp);
			return state;
		}

		#region Session

		/// <summary>
		/// The environment that the server runs: crash reports on, under the stand-in's app id.
		/// </summary>
		public readonly DCPGetEnvironment.Result environment = new DCPGetEnvironment.Result
		{
			environmentState = { envId = "standin", crittercismEnabled = true, crittercismAppId = "standin-app" },
		};

		/// <summary>
		/// The client restarted on the catalogue given: the server keeps its player and its records
		/// and answers by that catalogue from now on.
		/// </summary>
		public void Reconnect(IReference reference)
		{
			_reference = reference;
			rules = new PlayRules(reference, new StoreRules(), state);
		}

		/// <summary>
		/// A copy of the server's state for the session's start, whose last request is this one.
		/// </summary>
		public Cmd_getState SendCmd_getState(Cmd_getState.Request.Parameters parameters, Action<Cmd_getState.Response> callback)
		{
			return Send(new Cmd_getState(), parameters, callback, p =>
			{
				state.lastRequestTime = _now;
				return new Cmd_getState.Response
				{
					playerId = Telbeto.Instance.playerInfo.playerId,
					gameState = JSONCodec.Decode<GameState>(JSONCodec.Encode(state, false), null),
				};
			});
		}

		#endregion

		#region Store

		public Cmd_buyArmor SendCmd_buyArmor(Cmd_buyArmor.Request.Parameters parameters, Action<Cmd_buyArmor.Response> callback)
		{
			return Send(new Cmd_buyArmor(), parameters, callback, p => Buy(p, new Cmd_buyArmor.Response()));
		}

		public Cmd_buyBodySkin SendCmd_buyBodySkin(Cmd_buyBodySkin.Request.Parameters parameters, Action<Cmd_buyBodySkin.Response> callback)
		{
			return Send(new Cmd_buyBodySkin(), parameters, callback, p => Buy(p, new Cmd_buyBodySkin.Response()));
		}

		public Cmd_buyWeapon SendCmd_buyWeapon(Cmd_buyWeapon.Request.Parameters parameters, Action<Cmd_buyWeapon.Response> callback)
		{
			return Send(new Cmd_buyWeapon(), parameters, callback, p => Buy(p, new Cmd_buyWeapon.Response()));
		}

		public Cmd_buySupportDroneWeapon SendCmd_buySupportDroneWeapon(Cmd_buySupportDroneWeapon.Request.Parameters parameters, Action<Cmd_buySupportDroneWeapon.Response> callback)
		{
			return Send(new Cmd_buySupportDroneWeapon(), parameters, callback, p => Buy(p, new Cmd_buySupportDroneWeapon.Response(),
				storeItem => rules.AddBoughtSupportDroneWeapon(storeItem, false, EventSource.Store)));
		}

		public Cmd_buyBaseUnitSet SendCmd_buyBaseUnitSet(Cmd_buyBaseUnitSet.Request.Parameters parameters, Action<Cmd_buyBaseUnitSet.Response> callback)
		{
			return Send(new Cmd_buyBaseUnitSet(), parameters, callback, p => Buy(p, new Cmd_buyBaseUnitSet.Response()));
		}

		public Cmd_buyCountable SendCmd_buyCountable(Cmd_buyCountable.Request.Parameters parameters, Action<Cmd_buyCountable.Response> callback)
		{
			return Send(new Cmd_buyCountable(), parameters, callback, p => Buy(p, new Cmd_buyCountable.Response()));
		}

		public Cmd_buyRegionUnlock SendCmd_buyRegionUnlock(Cmd_buyRegionUnlock.Request.Parameters parameters, Action<Cmd_buyRegionUnlock.Response> callback)
		{
			return Send(new Cmd_buyRegionUnlock(), parameters, callback, p => Buy(p, new Cmd_buyRegionUnlock.Response { itemId = p.itemId }, rules.BuyEarlyUnlock));
		}

		private TResponse Buy<TResponse>(BuyParameters p, TResponse response)
		{
			return Buy(p, response, storeItem => rules.AddStoreItem(storeItem, false, false, EventSource.Store, null));
		}

		/// <summary>
		/// Takes the price the client paid and gives the store item by the rule given; an item
		/// already held, and not one that may be added again, is refused.
		/// </summary>
		private TResponse Buy<TResponse>(BuyParameters p, TResponse response, Func<StoreItemRef, bool> add)
		{
			var storeItem = FindStoreItem(p.itemId);
			ConsumeCurrency(storeItem, p.currencyType, p.currencyAmount, p.withConversion);
			if (!add(storeItem))
				throw new InvalidOperationException("Already held: " + (string)storeItem.item.id);
			return response;
		}

		#endregion

		#region Items

		/// <summary>
		/// itemId is the trap's store item; the trap evolves and the price is taken.
		/// </summary>
		public Cmd_evolveTrap SendCmd_evolveTrap(Cmd_evolveTrap.Request.Parameters parameters, Action<Cmd_evolveTrap.Response> callback)
		{
			return Send(new Cmd_evolveTrap(), parameters, callback, p =>
			{
				var trap = FindStoreItem(p.itemId).item as TrapRef;
				if (trap == null)
					throw new InvalidOperationException("Not a trap: " + p.itemId);
				rules.EvolveTrap(trap);
				ConsumeCurrency(null, p.currencyType, p.currencyAmount, p.withConversion);
				return new Cmd_evolveTrap.Response { trapLevel = rules.GetTrapLevel(trap) };
			});
		}

		/// <summary>
		/// The fuse's price is taken and the copies are fused into the item.
		/// </summary>
		public Cmd_fuseItem SendCmd_fuseItem(Cmd_fuseItem.Request.Parameters parameters, Action<Cmd_fuseItem.Response> callback)
		{
			return Send(new Cmd_fuseItem(), parameters, callback, p =>
			{
				var item = rules.reference.Get<EntityRef>(p.itemId);
				ConsumeCurrency(null, p.currency, rules.GetItemsFusePriceForLevelUp(item, p.itemInventoryIndex, p.items, p.currency), p.withConversion);
				rules.FuseToItem(p.itemId, p.itemInventoryIndex, p.items);
				return new Cmd_fuseItem.Response { itemId = p.itemId, itemInventoryIndex = p.itemInventoryIndex };
			});
		}

		/// <summary>
		/// The robot evolves for the price given.
		/// </summary>
		public Cmd_evolveRobot SendCmd_evolveRobot(EvolveRobotCmdParams parameters, Action<EvolveRobotCmdResponse> callback)
		{
			return Send(new Cmd_evolveRobot(), parameters, callback, p =>
			{
				rules.GetRobotRules().Evolve(p.robotId, p.currency, p.price, p.conversion, _now);
				return new EvolveRobotCmdResponse { robotId = p.robotId };
			});
		}

		/// <summary>
		/// Only a robot the player has may be equipped; the robot rules send out every robot held,
		/// so the slot changes nothing.
		/// </summary>
		public Cmd_equipRobot SendCmd_equipRobot(EquipRobotCmdParams parameters, Action<EquipRobotCmdResponse> callback)
		{
			return Send(new Cmd_equipRobot(), parameters, callback, p =>
			{
				if (!rules.GetRobotRules().GetEquippedRobotsLevels().ContainsKey(p.robotId))
					throw new InvalidOperationException("No robot " + p.robotId);
				return new EquipRobotCmdResponse { robotId = p.robotId, slotId = p.slotId };
			});
		}

		#endregion

		#region Progress

		public Cmd_setTutorialStep SendCmd_setTutorialStep(Cmd_setTutorialStep.Request.Parameters parameters, Action<Cmd_setTutorialStep.Response> callback)
		{
			return Send(new Cmd_setTutorialStep(), parameters, callback, p =>
			{
				rules.SetTutorialStep(p.step);
				return new Cmd_setTutorialStep.Response { step = p.step };
			});
		}

		public Cmd_setEliteModeTutorialState SendCmd_setEliteModeTutorialState(Cmd_setEliteModeTutorialState.Request.Parameters parameters, Action<Cmd_setEliteModeTutorialState.Response> callback)
		{
			return Send(new Cmd_setEliteModeTutorialState(), parameters, callback, p =>
			{
				rules.SetEliteModeTutorialState(p.state);
				return new Cmd_setEliteModeTutorialState.Response { state = p.state };
			});
		}

		public Cmd_incentivizedRateMe SendCmd_incentivizedRateMe(Cmd_incentivizedRateMe.Request.Parameters parameters, Action<CmdResponse> callback)
		{
			return Send(new Cmd_incentivizedRateMe(), parameters, callback, p =>
			{
				rules.IncentivizedRateMe();
				return new CmdResponse();
			});
		}

		public Cmd_equipItem SendCmd_equipItem(Cmd_equipItem.Request.Parameters parameters, Action<CmdResponse> callback)
		{
			return Send(new Cmd_equipItem(), parameters, callback, p =>
			{
				rules.EquipItem(p.itemId);
				return new CmdResponse();
			});
		}

		public Cmd_craftItem SendCmd_craftItem(Cmd_craftItem.Request.Parameters parameters, Action<CmdResponse> callback)
		{
			return Send(new Cmd_craftItem(), parameters, callback, p =>
			{
				rules.CraftItem(FindStoreItem(p.storeItemId));
				return new CmdResponse();
			});
		}

		/// <summary>
		/// Gives the reward the mission holds for the outcome; a win also completes the mission.
		/// </summary>
		public Cmd_finishMission SendCmd_finishMission(Cmd_finishMission.Request.Parameters parameters, Action<Cmd_finishMission.Response> callback)
		{
			return Send(new Cmd_finishMission(), parameters, callback, p =>
			{
				var mission = _reference.Find<MissionRef>(p.missionId);
				if (mission == null)
					throw new InvalidOperationException("No mission " + p.missionId);
				var reward = _reference.Find<RewardRef>(p.win ? mission.reward_id_win : mission.reward_id_lose);
				if (reward != null)
					rules.GiveReward(reward, _now, mission is PVPWalledGardenBotRef ? EventSource.PVP : EventSource.Game);
				state.LastPlayedMissionID = mission.id;
				if (p.win)
				{
					state.PlayerData.CompletedMissions.Add(mission.id);
					state.PlayerData.LastMissionCompleted = mission.id;
				}
				return new Cmd_finishMission.Response { win = p.win, missionId = p.missionId, rewardId = reward == null ? string.Empty : (string)reward.id };
			});
		}

		/// <summary>
		/// The duel's end goes through the duel rules on the server's state. Its reward holds the
		/// outcome and the AP that the rules give for it in the running PvP event. A duel is a
		/// challenge that the client started: it counts as one of the day's, as the client counts it.
		/// </summary>
		public Cmd_finishDuel SendCmd_finishDuel(Cmd_finishDuel.Request.Parameters parameters, Action<Cmd_finishDuel.Response> callback)
		{
			return Send(new Cmd_finishDuel(), parameters, callback, p =>
			{
				rules.UpdateChallengesDay(_now, _now);
				state.PlayerData.ChallengesTodayCount++;
				var reward = new RewardData { Win = p.win, AP = rules.GetDuelAP(p.win) };
				rules.FinishDuel(reward, false, _now, null);
				return new Cmd_finishDuel.Response { reward = reward, mailId = "mail-" + Guid.NewGuid().ToString("N") };
			});
		}

		/// <summary>
		/// The partners' mail waiting for the player; a test posts to it as a partner would.
		/// </summary>
		public readonly List<zenmetor.Telbeto.MailMessage> mail = new List<zenmetor.Telbeto.MailMessage>();

		/// <summary>
		/// Hands over the waiting mail, giving its video rewards to the server's state: a double
		/// reward offer's video doubles the reward of the mission last played, the one whose
		/// result offered it.
		/// </summary>
		public Cmd_getMail SendCmd_getMail(Cmd_getMail.Request.Parameters parameters, Action<Cmd_getMail.Response> callback)
		{
			return Send(new Cmd_getMail(), parameters, callback, p =>
			{
				var response = new Cmd_getMail.Response { mail = new List<zenmetor.Telbeto.MailMessage>(mail) };
				mail.Clear();
				foreach (var m in response.mail)
				{
					if (_reference.Find<CVAMissionDoubleRewardRef>(m.product) != null)
						rules.GiveCVADoubleMissionReward(state.LastPlayedMissionID);
					else
						rules.GiveUpsightReward(m.product, m.quantity, DateTime.UtcNow);
				}
				return response;
			});
		}

		/// <summary>
		/// Not applied: the gifts are the client's to give.
		/// </summary>
		public Cmd_fbReceive SendCmd_fbReceive(Cmd_fbReceive.Request.Parameters parameters, Action<Cmd_fbReceive.Response> callback)
		{
			return Send(new Cmd_fbReceive(), parameters, callback, p => new Cmd_fbReceive.Response { messageIDs = p.messageIDs });
		}

		/// <summary>
		/// Adds the subscription's hard currency.
		/// </summary>
		public Cmd_SubsValidate SendCmd_SubsValidate(Cmd_SubsValidate.Request.Parameters parameters, Action<Cmd_SubsValidate.Response> callback)
		{
			return Send(new Cmd_SubsValidate(), parameters, callback, p =>
			{
				if (p.HCAmount < 0)
					throw new InvalidOperationException("Negative amount");
				string hc = CurrencyRules.HARD_CURRENCY;
				state.currencies[hc] = rules.GetCurrencyRules().GetCurrencyAmount(hc) + p.HCAmount;
				return new Cmd_SubsValidate.Response { hcBalance = state.currencies[hc] };
			});
		}

		#endregion

		#region Players and clans

		/// <summary>
		/// The signed-in player's stats come from the server's state: the level, the weapons
		/// equipped with their powers, the body skin, base, robots, drone, trap levels and
		/// contribution; the server has no clans yet. Any other player is a stranger with no stats
		/// but the default body skin and the catalogue's first base room set.
		/// </summary>
		public Cmd_getPlayerStats SendCmd_getPlayerStats(Cmd_getPlayerStats.Request.Parameters parameters, Action<Cmd_getPlayerStats.Response> callback)
		{
			return Send(new Cmd_getPlayerStats(), parameters, callback, p =>
			{
				var response = new Cmd_getPlayerStats.Response { playerId = p.playerId, equippedBody = _reference.GetCommonValue<string>("default_player_body_skin_id", null) };
				if (p.playerId != Telbeto.Instance.playerInfo.playerId)
				{
					response.baseRoomSet = _reference.GetAll<BaseRoomSetRef>().Select(r => (string)r.id).FirstOrDefault();
					return response;
				}
				foreach (var itemId in state.Inventory.items)
				{
					var weapon = _reference.Find<WeaponRef>(itemId);
					var playerWeapon = weapon as PlayerWeaponRef;
					if (weapon != null && state.Inventory.equippedWeapons.Contains(itemId))
					{
						var upgrades = InventoryUtils.GetUpgradesRef<UpgradeRef>(_reference, state.Inventory.GetUpgrades(itemId));
						response.equippedWeaponIds.Add(itemId);
						response.weaponPowers.Add(playerWeapon == null ? weapon.power : playerWeapon.GetPlayerWeaponPower(upgrades));
						response.weaponTechPowers.Add(playerWeapon == null ? 0 : rules.IsWeaponEvolved(itemId) ? playerWeapon.GetPlayerWeaponEvolvePower(upgrades) : -playerWeapon.evolvePower);
					}
				}
				response.level = state.PlayerData.Level;
				response.equippedBody = state.Inventory.GetEquippedBodySkin();
				response.equippedBaseUnitSet = state.Inventory.GetEquippedBaseUnitSet();
				response.baseRoomSet = state.Inventory.GetBaseRoomSet();
				response.baseUpgrades = state.Inventory.GetBaseUpgrades() ?? new UpgradesData();
				response.robots = new Dictionary<string, int>(state.Inventory.robots);
				if (state.Inventory.supportDrone != null)
					response.supportDroneData[state.Inventory.supportDrone.Id] = state.Inventory.supportDrone.Xp;
				foreach (var droneWeapon in state.Inventory.supportDroneWeapons)
					response.supportDroneData[droneWeapon.Id] = droneWeapon.Xp;
				response.trapLevels = new Dictionary<string, int>(state.trapLevels);
				response.personalContributionExp = state.contribExp;
				return response;
			});
		}

		/// <summary>
		/// Not applied: the server has no clans yet; every request succeeds.
		/// </summary>
		public Cmd_acceptClanJoinRequest SendCmd_acceptClanJoinRequest(Cmd_acceptClanJoinRequest.Request.Parameters parameters, Action<Cmd_acceptClanJoinRequest.Response> callback)
		{
			return Send(new Cmd_acceptClanJoinRequest(), parameters, callback, p => new Cmd_acceptClanJoinRequest.Response
			{
				status = Cmd_acceptClanJoinRequest.Status.Success,
				playerId = p.playerId,
			});
		}

		/// <summary>
		/// Not applied: the server has no clans yet; every request succeeds.
		/// </summary>
		public Cmd_removeFromClan SendCmd_removeFromClan(RemoveFromClanCmdParams parameters, Action<RemoveFromClanCmdResponse> callback)
		{
			return Send(new Cmd_removeFromClan(), parameters, callback, p => new RemoveFromClanCmdResponse
			{
				status = RemoveFromClanCmdResponse.Status.Success,
				playerId = p.playerId,
			});
		}

		/// <summary>
		/// Not applied: the server has no clans yet; every request succeeds.
		/// </summary>
		public Cmd_deleteClanJoinRequest SendCmd_deleteClanJoinRequest(Cmd_deleteClanJoinRequest.Request.Parameters parameters, Action<Cmd_deleteClanJoinRequest.Response> callback)
		{
			return Send(new Cmd_deleteClanJoinRequest(), parameters, callback, p => new Cmd_deleteClanJoinRequest.Response { playerId = p.playerId });
		}

		/// <summary>
		/// Not applied: the server has no clans yet; every request succeeds.
		/// </summary>
		public Cmd_sendClanInvite SendCmd_sendClanInvite(Cmd_sendClanInvite.Request.Parameters parameters, Action<Cmd_sendClanInvite.Response> callback)
		{
			return Send(new Cmd_sendClanInvite(), parameters, callback, p => new Cmd_sendClanInvite.Response { playerId = p.playerId });
		}

		/// <summary>
		/// Not applied: the server has no clans yet; every request succeeds.
		/// </summary>
		public Cmd_setRankInClan SendCmd_setRankInClan(Cmd_setRankInClan.Request.Parameters parameters, Action<Cmd_setRankInClan.Response> callback)
		{
			return Send(new Cmd_setRankInClan(), parameters, callback, p => new Cmd_setRankInClan.Response
			{
				status = Cmd_setRankInClan.Status.Success,
				playerId = p.playerId,
				rank = p.rank,
			});
		}

		#endregion

		#region In-app purchases

		public Cmd_validateIAP SendCmd_validateIAP(Cmd_validateIAP.Request.Parameters parameters, Action<IAPResponse> callback)
		{
			return Send(new Cmd_validateIAP(), parameters, callback, p => new Cmd_validateIAP.Response
			{
				shouldFinalize = p.data != null && ValidateReceipt(p.data.receipt, p.data.productId),
			});
		}

		public Cmd_IAPValidateGVS SendCmd_IAPValidateGVS(Cmd_IAPValidateGVS.Request.Parameters parameters, string productId, Action<IAPResponse> callback)
		{
			return Send(new Cmd_IAPValidateGVS(), parameters, callback, p => new Cmd_IAPValidateGVS.Response
			{
				shouldFinalize = p.data != null && ValidateReceipt(p.data.payload, productId),
			});
		}

		/// <summary>
		/// A subscription's receipt: a new one renews the product for a period from now, and the
		/// subscriptions are refreshed by the renewal as the client refreshes them.
		/// </summary>
		public Cmd_IAPValidateGSS SendCmd_IAPValidateGSS(Cmd_IAPValidateGSS.Request.Parameters parameters, string productId, Action<GSSIAPResponse> callback)
		{
			return Send(new Cmd_IAPValidateGSS(), parameters, callback, p =>
			{
				var response = new Cmd_IAPValidateGSS.Response();
				response.shouldFinalize = p.data != null && ValidateReceipt(p.data.payload, productId);
				response.newRenewalsForProduct.Add(new SubscriptionRenewal
				{
					productId = productId,
					transactionId = "gss-" + _receipts.Count,
					purchaseTime = _now,
					expiryTime = _now + SubscriptionPeriod,
				});
				if (response.shouldFinalize)
					rules.RefreshSubs(response.newRenewalsForProduct, _now);
				return response;
			});
		}

		/// <summary>
		/// True for a receipt not seen before, whose IAP the server then gives as the rules do (its
		/// store item and reward pack); false for one seen before.
		/// </summary>
		private bool ValidateReceipt(string receipt, string productId)
		{
			if (!_receipts.Add(productId + "\n" + receipt))
				return false;
			var iap = _reference.GetAll<IAPRef>().Find(i => i.Get_product_id() == productId);
			if (iap != null)
				rules.AddPurchasedIAP(iap);
			return true;
		}

		#endregion

		private StoreItemRef FindStoreItem(string storeItemId)
		{
			var storeItem = _reference.Find<StoreItemRef>(storeItemId);
			if (storeItem == null || storeItem.item == null)
				throw new InvalidOperationException("No store item " + storeItemId);
			return storeItem;
		}

		private void ConsumeCurrency(StoreItemRef storeItem, string currency, long amount, bool withConversion)
		{
			if (amount < 0)
				throw new InvalidOperationException("Negative price");
			rules.ConsumeCurrency(storeItem, currency, amount, withConversion, rules.GetCoeffsByTier(1));
		}

		/// <summary>
		/// Queues the command; on a later frame the handler computes the answer on the server's
		/// state, which a refusal puts back as it was.
		/// </summary>
		private TCmd Send<TCmd, TParameters, TResponse>(TCmd cmd, TParameters parameters, Action<TResponse> callback, Func<TParameters, TResponse> handler)
			where TCmd : Cmd<TParameters, TResponse>
			where TResponse : CmdResponse, new()
		{
			cmd.parameters = parameters;
			if (callback != null)
				cmd.OnResponse += callback;
			Env.netflow.QueueCmd(cmd);
			_coroutines.StartCoroutine(AnswerLater(() =>
			{
				_now = DateTime.UtcNow;
				string saved = JSONCodec.Encode(state, false);
				TResponse response;
				try
				{
					response = handler(parameters);
					response.result = OK;
				}
				catch (InvalidOperationException e)
				{
					UnityEngine.Debug.Log("GameServer: " + cmd.Name + " refused: " + e.Message);
					rules.gameState = JSONCodec.Decode<GameState>(saved, null);
					response = new TResponse { result = ERROR };
				}
				response.serverTime = _now;
				Telbeto.Instance.HeartBeat();
				cmd.Answer(response);
			}));
			return cmd;
		}

		private static IEnumerator AnswerLater(Action answer)
		{
			do
			{
				yield return null;
			}
			while (!Telbeto.Instance.IsConnectionEstablished());
			answer();
		}
	}
}
