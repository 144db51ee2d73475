/*
 * Builds and runs the result screen shown after a PVE mission. Create loads the regular or elite
 * prefab for the last played mission, fills in win/loss visuals and objective counters, lays out
 * reward plates for intel, currencies and XP, records dropped items and plays a success or failure
 * sting. Create must call SetPVEResult before SetPVERewards, because the latter reads _mission. A
 * next tap or an ad-watch tap queues follow-up dialogs for store items, drops and weapon parts
 * into one ActionSequence and starts it. When the sequence finishes, OnLastDialogClosed flushes
 * queued network operations, destroys the dialog, invokes the caller's callback and stops the
 * sting.
 */
namespace Zenmetor.ContractKiller3 {
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

using Zenmetor.Localization;
using Zenmetor.Plinq;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UIAnimation;

using Strings = Zenmetor.Localization.Strings;
using Zenmetor.ContractKiller3.Netflow;
using Zenmetor.SoundManager;

public class ResultPVEDialog : ModalDialogContent
{
	/// <summary>
	/// Create picks between these two paths by mission.IsElite.
	/// </summary>
	private const string RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVEDialog";
	private const string ELITE_RESOURCE_PATH = "GUI/Common/Prefabs/ResultPVEDialogElite";

	public LabelLocalization Title;

	public GameObject ResultWin;
	public GameObject ResultLose;

	public GameObject RegularObjective;

	public LabelLocalization ObjectiveLabel;

	public GameObject KillAllObjective;
	public LabelLocalization ValueKilled;

	public GameObject PlantBombObjective;
	public LabelLocalization BombsPlanted;

	public GameObject DestroyObjective;
	public LabelLocalization ValueDestroyed;

	public GameObject EliminateObjective;
	public LabelLocalization Name;
	public Transform IconParent;
	public GameObject Eliminated;
	public GameObject NotEliminated;

	public GameObject ClaimButton;
	public GameObject CVADoubleRewardButtons;
	public LabelLocalization LeaveLabel;

	/// <summary>
	/// Each CreatePlate call takes this list together with one shared rewardIndex passed by ref, so
	/// successive plates use a single running counter.
	/// </summary>
	public List<Transform> RewardPlatePositions = new List<Transform>();
	private Action _onNextTapped;
	/// <summary>
	/// Holds pairs of steps: an action that opens a follow-up dialog, then a signal that the dialog
	/// fires when it closes. Init hooks its OnFinish to OnLastDialogClosed.
	/// </summary>
	private ActionSequence _dialogsSeq = new ActionSequence();

	private RewardRef _pveReward;
	private List<StoreItemRef> _droppedItems;
	private List<StoreItemRef> _droppedWeaponParts;
	/// <summary>
	/// Nulled in SetPVEResult when the ad cannot be offered, so a non-null value later means the
	/// double-reward buttons were shown.
	/// </summary>
	private CVAOfferRef _offer;
	/// <summary>
	/// Set once the ad starts. It blocks further taps and skips the declined-offer analytics.
	/// </summary>
	private bool _isCVAWatchStarted;
	/// <summary>
	/// Makes OnLastDialogClosed do its work only once, even if OnFinish fires again.
	/// </summary>
	private bool _lastDialogWasClosed = false;

	[System.Serializable]
	public class MissionResultData
	{
		public bool win;
		public Color widgetsColor;
	}
	/// <summary>
	/// One entry per outcome, matched by its win flag. Its color tints resultColoringWidgets.
	/// </summary>
	public MissionResultData[] missionResults = new MissionResultData[2];
	public UIWidget[] resultColoringWidgets = new UIWidget[0];

	private MissionRef _mission;
	private ISoundEffectInstance _sound;

	public static ResultPVEDialog Create(bool win, RewardRef reward, List<string> droppedItems, Action onNextTapped)
	{
		MissionRef mission = Env.play.reference.Get<MissionRef>( Env.play.rules.gameState.LastPlayedMissionID );

		ResultPVEDialog dialog = ModalDialog.CreateFrom( mission.IsElite ? ELITE_RESOURCE_PATH : RESOURCE_PATH ) as ResultPVEDialog;
		dialog.SetPVEResult( win, mission );
		dialog.PlaySoundStinger( win );
		// Intel is granted only on a win. Passing 0 on a loss suppresses the intel plate.
		dialog.SetPVERewards( reward, win ? mission.intel : 0 );
		dialog.SetDropRewards(droppedItems);
		dialog.SetupButtons( win );
		dialog._onNextTapped = onNextTapped;
		dialog.Init();

		return dialog;
	}

	private void SetPVEResult(bool win, MissionRef mission)
	{
		_mission = mission;
		_offer = Env.play.rules.GetDoubleMissionRewardCVAOffer(Env.play.rules.gameState.LastPlayedMissionID);
		
		// The ad option needs a win, no running tutorial, an offer and a preloaded video. The
		// video is checked for the first zone id that contains the lowercased environment name;
		// FirstOrDefault gives null when no id matches.
		bool withCVA = win && !TutorialProps.InProgress && _offer != null && AAds_Wrapper.Instance.IsVideoAdPreloaded(_offer.adColonyZoneIds.Where(x => x.Contains(Env.ids.envName.ToString().ToLower())).FirstOrDefault());
		if (!withCVA)
		{
			_offer = null;
		}
		
		ClaimButton.SetActive(!withCVA);
		CVADoubleRewardButtons.SetActive(withCVA);

		Title.nonLocalizedText = win ? Strings.GetString( "LID_VICTORY" ) : Strings.GetString( "LID_DEFEAT" );
		ResultWin.SetActive( win );
		ResultLose.SetActive( !win );
		// Each widget takes the outcome color but keeps its own alpha. For example, a widget at
		// alpha 0.5 stays at 0.5 after tinting.
		MissionResultData mrd = missionResults.FirstOrDefault( delegate ( MissionResultData _mrd ) { return _mrd.win == win; });
		for (int i = 0; i < resultColoringWidgets.Length; i++)
		{
			Color c = mrd.widgetsColor;
			c.a = resultColoringWidgets[i].color.a;
			resultColoringWidgets[i].color = c;
		}

		bool eliminateMode = false;
		switch( mission.objective )
		{
			case ObjectiveType.KillAll:

				// Casts the live objective to the concrete type that matches mission.objective for
				// this case.
				ObjectiveKillAll killAll = (GameplayController.ObjectiveController.Objective as ObjectiveKillAll);
				int enemiesKilled = killAll.EnemiesKilled;
				UIAnimationPresets.SetCountAndAnimate( ValueKilled, enemiesKilled, 1.8f );
				ObjectiveLabel.nonLocalizedText = win ? LocalizationHelper.ToLocalizedStringResultMessage( mission.objective ) : LocalizationHelper.ToLocalizedStringResultFailedMessage( mission.objective );
			break;

			case ObjectiveType.PlantBomb:

			ObjectivePlantBomb plantBomb = (GameplayController.ObjectiveController.Objective as ObjectivePlantBomb);
			int bombsPlanted = plantBomb.BombsPlanted;
			UIAnimationPresets.SetCountAndAnimate(BombsPlanted, bombsPlanted, 1.8f);
			ObjectiveLabel.nonLocalizedText = string.Format(win ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), bombsPlanted);
			break;

			case ObjectiveType.DestroyObject:
				ObjectiveDestroyObject destroy = (GameplayController.ObjectiveController.Objective as ObjectiveDestroyObject);
				// The destroyed value is floored and shown with the n0 format. For example, 1234.9
				// becomes 1234 and, in an English culture, displays as "1,234".
				int destroyed = Mathf.FloorToInt(destroy.ObjectsDestroyedPrice);
				UIAnimationPresets.SetCountAndAnimate(ValueDestroyed, destroyed, 1.8f, delegate(float f) {return f.ToString("n0");});
				ObjectiveLabel.nonLocalizedText = string.Format(win ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), destroyed.ToString("n0"));
			break;

			case ObjectiveType.KillBoss:
			case ObjectiveType.KillBossOnly:
			case ObjectiveType.KillMinionsThenBoss:
			case ObjectiveType.KillBossThenMinions:
			case ObjectiveType.KillBossWithHeadshot:
				// All boss objectives share the eliminate layout. The boss name fills both the
				// name label and the message placeholder.
				eliminateMode = true;
				Name.nonLocalizedText = Strings.GetString(mission.lid_boss_name);
				Eliminated.SetActive(win);
				NotEliminated.SetActive(!win);

				GameObject icon = Utils.LoadAndInstantiate(mission.icon_prefab_path_result);
				Utils.PlaceUnder(icon, IconParent);
				UIWidget[] widgets = icon.GetComponentsInChildren<UIWidget>(true);
				
				for (int i = 0; i < widgets.Length; i++)
				{
					widgets[i].width = Mathf.RoundToInt(widgets[i].width);
					widgets[i].height = Mathf.RoundToInt(widgets[i].height);
				}

				ObjectiveLabel.nonLocalizedText = string.Format((win) ? LocalizationHelper.ToLocalizedStringResultMessage(mission.objective) : LocalizationHelper.ToLocalizedStringResultFailedMessage(mission.objective), Strings.GetString(mission.lid_boss_name));
			break;

			default:
			ObjectiveLabel.nonLocalizedText = win ? LocalizationHelper.ToLocalizedStringResultMessage( mission.objective ) : LocalizationHelper.ToLocalizedStringResultFailedMessage( mission.objective );
			break;
		}

		// Only the eliminate panel or the regular panel is visible, and at most one of the three
		// counter blocks.
		RegularObjective.SetActive( !eliminateMode );
		EliminateObjective.SetActive( eliminateMode );

		KillAllObjective.SetActive( mission.objective == ObjectiveType.KillAll );
		PlantBombObjective.SetActive(mission.objective == ObjectiveType.PlantBomb);
		DestroyObjective.SetActive( mission.objective == ObjectiveType.DestroyObject);
	}

	private void SetPVERewards(RewardRef reward, int missionIntel)
	{
		_pveReward = reward;

		int rewardIndex = 0;

		if( missionIntel > 0 )
		{
			string resource = _mission.IsElite ? "GUI/Menu/Prefabs/IntelEliteResultRewardPlate" : "GUI/Menu/Prefabs/IntelResultRewardPlate";
			RewardPlateAnimated.CreatePlate(ref rewardIndex, RewardPlatePositions, resource, missionIntel);
		}

		if( _pveReward != null)
		{
			if( _pveReward.currencies != null )
			{
				for( int i = 0; i < _pveReward.currencies.Count; ++i )
				{
					CurrencyAmount currency = _pveReward.currencies[ i ];

					// Non-positive amounts are skipped, so they take no plate slot.
					if ( currency.amount <= 0 )
					{
						continue;
					}
								
					string resource = _mission.IsElite ? "GUI/Menu/Prefabs/CurrencyResultRewardPlateElite" : "GUI/Menu/Prefabs/CurrencyResultRewardPlate";
					CurrencyRewardPlateAnimated plate = RewardPlateAnimated.CreatePlate(ref rewardIndex, RewardPlatePositions, resource, currency.amount).gameObject.GetComponent<CurrencyRewardPlateAnimated>();
					plate.currencyIcon.Init( currency.currencyId, null);
				}
			}
		}

		// On non-elite missions the XP plate always appears, showing 0 when there is no reward. On
		// elite missions it appears only when xp is positive.
		if (!_mission.IsElite || (_pveReward != null && _pveReward.xp > 0))
		{
			RewardPlateAnimated.CreatePlate(ref rewardIndex, RewardPlatePositions, "GUI/Menu/Prefabs/XPResultRewardPlate", _pveReward == null ? 0 : _pveReward.xp);
		}
	}

	private void SetDropRewards(List<string> droppedItems)
	{
		if (droppedItems != null)
		{
			// Resolves each id to its store item. Weapon parts stay in _droppedItems and are also
			// collected separately, so they appear in the drop dialog and in their own dialogs.
			_droppedItems = droppedItems.Select(i => Env.play.reference.Get<StoreItemRef>(i)).ToList();
			_droppedWeaponParts = _droppedItems.Where(s => s.item is CraftPartRef && (s.item as CraftPartRef).IsWeaponPart()).ToList();
		}
		else
		{
			_droppedItems = null;
			_droppedWeaponParts = null;
		}
	}

	private void SetupButtons(bool win)
	{
		LeaveLabel.nonLocalizedText = win ? Strings.GetString("LID_CLAIM") : Strings.GetString("LID_LEAVE");
	}

	private void PlaySoundStinger(bool win)
	{
		// Looks up the sting name in reference data, plays it and pauses music for 0.5.
		_sound = SoundManager.Instance.GetEffectInstance(Env.play.reference.GetString(win ? "sting_mission_success" : "sting_mission_failure"));
		_sound.Play();
		SoundManager.Instance.PauseSoundSystem(0.5f, AudioType.MUSIC);
	}

	public override void Init()
	{
		base.Init();

		// Create calls Init once, so this subscribes a single finish handler.
		_dialogsSeq.OnFinish += (action) =>
		{
			OnLastDialogClosed();
		};

		IconParent.gameObject.SetActive(true);
		Name.gameObject.SetActive(true);
	}

	public void OnWatchCVAVideoTapped()
	{
		// Acts only while an offer exists and no watch has started, so repeated taps do nothing.
		if (_offer != null && !_isCVAWatchStarted)
		{
			string zoneId = String.Empty;
			// Uses the same zone matching as the preload check in SetPVEResult: the first id
			// containing the lowercased environment name.
			foreach (string id in _offer.adColonyZoneIds)
			{
				if (id.Contains(Env.ids.envName.ToString().ToLower()))
				{
					zoneId = id;
					break;
				}
			}

			ADebug.Log("DDD: ResultDialog.OnWatchCVAVideoTapped -> zone_id = " + zoneId);

			if (!string.IsNullOrEmpty(zoneId))
			{
				_isCVAWatchStarted = true;
				AAds_Wrapper.buttonCVAPressed = true;
				// Saves the mission for the double reward before showing the ad. NextStep then
				// queues and starts the remaining dialogs.
				Env.play.SaveDoubleRewardCVAMission(_mission.id);
				AAds_Wrapper.Instance.ShowCVAVideoAd(_offer.id, zoneId);
				NextStep();
			}
			else
			{
				ADebug.LogError("DDD: ResultDialog.OnWatchCVAVideoTapped -> Failed to show video with id = " + _offer.id);
				// The watch flag is still false here, so this proceeds with the normal flow as if
				// next had been tapped.
				OnNextTapped();
			}
		}
	}

	public void OnNextTapped()
	{
		// Ignores taps while queued dialogs are running or after the ad has started.
		if (_dialogsSeq.actionState == ActionState.Started || _isCVAWatchStarted)
		{
			return;
		}

		NextStep();
	}

	public void NextStep()
	{
		// Fixes the display order: store-item rewards first, then drops, then each weapon part.
		ShowRewardsIfNeeded();
		ShowDropsIfNeeded();
		ShowWeaponPartsDropIfNeeded();

		_dialogsSeq.Start();
    }

	void ShowRewardsIfNeeded()
	{
		if (_pveReward != null && _pveReward.store_items.Count > 0)
		{
			// The action opens the dialog. The sequence then waits on the signal, which the dialog
			// fires through its close callback.
			ActionSignal dialogClosedSignal = new ActionSignal();
			var action = new ActionCall(delegate
			{
				MissionRewardDialog.Create(_pveReward, dialogClosedSignal.FireSignal);
			});
			_dialogsSeq.Add(action);
			_dialogsSeq.Add(dialogClosedSignal);
		}
	}

	void ShowDropsIfNeeded()
	{
		if (_droppedItems != null && _droppedItems.Count > 0)
		{
			ActionSignal dialogClosedSignal = new ActionSignal();
			var action = new ActionCall(delegate
			{
				DropDialog.Create(_droppedItems, true, Strings.GetString("LID_DROP_TITLE"), dialogClosedSignal.FireSignal);
			});
			_dialogsSeq.Add(action);
			_dialogsSeq.Add(dialogClosedSignal);
		}
	}

	void ShowWeaponPartsDropIfNeeded()
	{
		if (_droppedWeaponParts != null && _droppedWeaponParts.Count > 0)
		{
			var count = _droppedWeaponParts.Count;
			for (int i = 0; i < count; ++i)
			{
				// Takes and removes the head of the list each pass, draining it. A later NextStep
				// call therefore queues no parts again.
				var droppedWeaponPart = _droppedWeaponParts[0];
				_droppedWeaponParts.Remove(droppedWeaponPart);

				// Copies the loop index for the closure. With count 3, only the third dialog gets
				// true for the last-part argument.
				int currentIndex = i;
				ActionSignal dialogClosedSignal = new ActionSignal();
				var action = new ActionCall(delegate
				{
					CraftPartRewardDialog.Create(droppedWeaponPart, currentIndex == (count-1), dialogClosedSignal.FireSignal);
				});
				_dialogsSeq.Add(action);
				_dialogsSeq.Add(dialogClosedSignal);
			}
		}
	}

	void OnLastDialogClosed()
	{
		if (_lastDialogWasClosed)
		{
			return;
		}
		_lastDialogWasClosed = true;

		DialogWait.ShowModal();
		// Runs after queued operations are flushed, in this order: decline analytics, hide the
		// wait modal, destroy the dialog, invoke the caller's callback, stop the sting.
		Env.netflow.FlushOperationsQueue(delegate
		{
			// An offer that survived SetPVEResult but was never watched counts as declined.
			if (_offer != null && !_isCVAWatchStarted)
			{
				if (!string.IsNullOrEmpty(_offer.upsightMilestone))
				{
					Env.upsight.analytic.IncreaseDeclinedMilestone(_offer.upsightMilestone);
				}				
				Env.gameAnalytics.Clear_CVA_AD();
			}
			
			DialogWait.HideModal();
			this.Destroy();
			LangUtils.InvokeEvent(_onNextTapped);

			// Stops and releases the sting, then clears the field so it is not released twice.
			if(this._sound != null)
			{
				this._sound.Stop();
				this._sound.Dispose();
				this._sound = null;
			}
		});
	}

}

}
