using System;
using UnityEngine;
using Zenmetor.ContractKiller3.Game;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The robot panel's data for a robot's store item, from the catalogue and the player's state:
	/// the robot's power now (its last step's, or its own before any) and at its last step, its
	/// copies held as parts towards the next step and that step's price. A robot not held is
	/// locked. Upgrading evolves it through Play, then raises itemChanged.
	/// </summary>
	public class RobotStoreInfoProvider : StoreScreenContentRobo.IInfoProvider
	{
		public event Action itemChanged;

		private StoreItemRef _item;
		private RobotRef _robot;

		public void Init(StoreItemRef item)
		{
			_item = item;
			_robot = (RobotRef)item.item;
		}

		private int GetLevel()
		{
			return Env.play.rules.gameState.Inventory.GetRobotLevel(_robot.id);
		}

		/// <summary>
		/// The step after the robot's level, also for a robot not held; null past the last.
		/// </summary>
		private RobotEvolveRef GetNextEvolve()
		{
			int level = GetLevel();
			return level < _robot.robotEvolves.Count ? _robot.robotEvolves[level] : null;
		}

		/// <summary>
		/// Parts come from the missions when the store item sends there.
		/// </summary>
		public string GetRedirectText()
		{
			return _item.Get_redirect_enabled() ? Strings.GetString("LID_ROBOT_GET_PARTS") : string.Empty;
		}

		public IStoreItemPriceInfoProvider GetItemPrice()
		{
			return GetNextEvolve();
		}

		public bool IsItemLocked()
		{
			return !Env.play.rules.gameState.Inventory.robots.ContainsKey(_robot.id);
		}

		public string GetItemName()
		{
			return Env.play.GetLocalizedName(_item);
		}

		public long GetItemPower()
		{
			int level = GetLevel();
			return level == 0 ? _robot.power : _robot.robotEvolves[level - 1].power;
		}

		public long GetItemMaxPower()
		{
			RobotEvolveRef last = ClientRobotRules.GetMaxEvolveRef(_robot);
			return last == null ? _robot.power : last.power;
		}

		/// <summary>
		/// One star a step taken, from one.
		/// </summary>
		public float GetItemTier()
		{
			return GetLevel() + 1;
		}

		public GameObject GetItemIconPrefab()
		{
			return Resources.Load<GameObject>(_item.Get_icon_large_path());
		}

		public string GetAbilityDescription()
		{
			return Strings.GetString(_robot.lid_ability);
		}

		public long GetPartsCount()
		{
			return Env.play.rules.gameState.Inventory.GetCount(_robot.id);
		}

		/// <summary>
		/// Zero past the last step.
		/// </summary>
		public long GetRequiredPartsCountForEvolve()
		{
			RobotEvolveRef next = GetNextEvolve();
			return next == null ? 0 : next.parts;
		}

		public void Upgrade(string currency)
		{
			RobotEvolveRef next = GetNextEvolve();
			long price = currency == next.GetMainPriceCurrency() ? next.GetMainPrice() : next.GetSecondaryPrice();
			Env.play.EvolveRobot(_robot, _item, currency, price, false, () => itemChanged.InvokeEvent());
		}

		public void Redirect()
		{
			ScreensManager.Instance.SwitchTo<PVECampaignScreen>();
		}

		#region IUpgradeParametersInfoProvider: the power, now and after the next step, out of the last step's

		public int GetParametersCount()
		{
			return 1;
		}

		public string GetParameterName(int index)
		{
			return "power";
		}

		public float GetParameterValue(int index)
		{
			return GetItemPower();
		}

		public float GetParameterUpgradedValue(int index)
		{
			RobotEvolveRef next = GetNextEvolve();
			return next == null ? GetItemPower() : next.power;
		}

		public float GetParameterMaxValue(int index)
		{
			return GetItemMaxPower();
		}

		#endregion
	}
}
