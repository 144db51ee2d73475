/*
 * Profile data for the current game state under Env.play rather than a server response. The
 * constructor snapshots the equipped weapon ids and computes each weapon's power and evolve power
 * from its upgrades, and it captures the drone weapons once as well. The other getters, including
 * IsEquippedWeaponEvolved, query live state on every call, and GetBan always returns false.
 */
namespace Zenmetor.ContractKiller3
{
	using System.Collections.Generic;
	using System.Linq;

	using Game.Server;

	using Model;

	public class UserProfileDataLocal: IUserProfileData
	{
		private IEnumerable<string> _equippedWeaponIds;
		private IEnumerable<PlayerWeaponRef> _equippedWeapons;
		private Dictionary<string, long> _weaponPowers;
		private Dictionary<string, long> _weaponTechPowers;
		private IEnumerable<Game.Server.SupportDroneWeaponData64> _droneEquippedWeapons;

		public UserProfileDataLocal()
		{
			var weaponsDict = Env.play.reference.GetRefDict<PlayerWeaponRef>();
			_equippedWeaponIds = Env.play.rules.gameState.Inventory.GetEquippedWeaponIds();
			// Select is lazy, so this dictionary lookup re-runs on each enumeration of
			// _equippedWeapons: here twice, once for Count and once for the loop.
			_equippedWeapons = _equippedWeaponIds.Select(id => weaponsDict[id] as Model.PlayerWeaponRef);
			var weaponsCount = _equippedWeapons.Count();
			_weaponPowers = new Dictionary<string,long>(weaponsCount);
			_weaponTechPowers = new Dictionary<string,long>(weaponsCount);
			// Powers are keyed by weapon id, so a weapon equipped twice makes Add throw, and an id
			// missing from weaponsDict fails in the indexer once the Select is first enumerated.
			foreach (var weapon in _equippedWeapons) 
			{
				var upgrades = Env.play.rules.gameState.Inventory.GetUpgrades(weapon.id);
				var upgradeDescriptions = Model.InventoryUtils.GetUpgradesRef<Model.UpgradeRef>(Env.play.reference, upgrades);
				_weaponPowers.Add(weapon.id, weapon.GetPlayerWeaponPower(upgradeDescriptions));
				_weaponTechPowers.Add(weapon.id, weapon.GetPlayerWeaponEvolvePower(upgradeDescriptions));
			}
			
			_droneEquippedWeapons = Env.play.rules.GetEquippedSupportDroneWeaponsData();
		}
		
		public IEnumerable<string> GetEquippedWeaponsIds()
		{
			return _equippedWeaponIds;
		}
		
		public long GetEquippedWeaponPower(string equippedWeaponId)
		{
			// Lookups throw for an id that was not equipped when this object was built, since
			// these dictionaries are never refreshed.
			return _weaponPowers[equippedWeaponId];
		}
		
		public long GetEquippedWeaponEvolvePower(string equippedWeaponId) 
		{
			return _weaponTechPowers[equippedWeaponId];
		}
		
		public bool IsEquippedWeaponEvolved(string equippedWeaponId)
		{
			return Env.play.rules.IsWeaponEvolved(equippedWeaponId);
		}
		
		public UpgradesData GetBaseUpgrades()
		{
			return Env.play.rules.gameState.Inventory.GetBaseUpgrades();
		}

		public string GetBaseUnitSetId()
		{
			return Env.play.rules.gameState.Inventory.GetEquippedBaseUnitSet();
		}

		public string GetBaseRoomSetId()
		{
			return Env.play.rules.gameState.Inventory.GetBaseRoomSet();
		}
		
		public string GetEquippedBodySkinId()
		{
			return Env.play.rules.gameState.Inventory.GetEquippedBodySkin();
		}

		public SupportDroneData64 GetDroneData () {
			return Env.play.rules.gameState.Inventory.GetSupportDrone();
		}

		public IEnumerable<Game.Server.SupportDroneWeaponData64> GetDroneEquippedWeapons ()
		{
			return _droneEquippedWeapons;
		}

	    public bool GetBan()
	    {
	        return false;
	    }

	    public long GetPersonalContributionExp ()
			{
				return Env.play.rules.gameState.contribExp;
			}

		public int GetTrapLevel (string trapId)
		{
			return Env.play.GetTrapLevel (trapId);
		}

		public Dictionary<string, int> GetRobots ()
		{
			return Env.play.rules.GetRobotRules().GetEquippedRobotsLevels();
		}
	}
}
