/*
 * A player's profile, filled once from a Cmd_getPlayerStats response and then served read-only
 * through the IUserProfileData getters. The constructor zips the parallel weapon lists into
 * per-weapon records and copies the other fields. It also splits supportDroneData into the drone
 * itself and its weapons by looking each key up in the reference data. Weapon getters throw for
 * ids that were not equipped, while GetTrapLevel falls back to 0.
 */
namespace Zenmetor.ContractKiller3
{
	using System.Collections.Generic;
	using System.Linq;

	using Game.Server;

	using Model;
	using System;


	public class RemoteUserProfileData: IUserProfileData
	{
		/// <summary>
		/// Per-weapon values unpacked from the response's parallel lists.
		/// </summary>
		struct WeaponInstanceData
		{
			public long power;
			public long techPower;
			public bool isEvolved;
		}

		private Dictionary<string, WeaponInstanceData> _equippedWeapons;

	    private UpgradesData _baseUpgrades;
        private bool _banned;
        private string _equippedBaseUnitSet;
        private string _equippedBodySkin;
        private string _currentRoomSet;

        private SupportDroneData64 _droneData;
        private List<SupportDroneWeaponData64> _equippedDroneWeapons;

		private long _personalContribExp;

		private Dictionary<string, int> _trapLevels;

		private Dictionary<string, int> _robots;

		public RemoteUserProfileData(Game.Server.Cmd_getPlayerStats.Response response)
		{
		    _equippedWeapons = new Dictionary<string, WeaponInstanceData> (response.equippedWeaponIds.Count);
			// equippedWeaponIds, weaponPowers and weaponTechPowers are read by the same index, so
			// the power lists need at least as many entries; a repeated weapon id makes Add throw.
			for (var i = 0; i < response.equippedWeaponIds.Count; i++) {
				var weaponId = response.equippedWeaponIds [i];
				// The sign of weaponTechPowers carries the evolved flag: -40 gives techPower 40
				// with isEvolved false, 40 gives 40 with true, and 0 gives 0 with false.
				_equippedWeapons.Add(weaponId, new WeaponInstanceData {
					power = response.weaponPowers [i],
					techPower = Math.Abs(response.weaponTechPowers [i]),
					isEvolved = response.weaponTechPowers [i] > 0
				});
			}
			

            _baseUpgrades = response.baseUpgrades;
		    _banned = response.banned;
		    _equippedBaseUnitSet = response.equippedBaseUnitSet;
		    _equippedBodySkin = response.equippedBody;
            _currentRoomSet = response.baseRoomSet;
		    // The response's dictionaries are stored by reference, not copied.
		    _robots = response.robots;

            var droneWeaponsData = new List<Game.Server.SupportDroneWeaponData64>(response.supportDroneData.Count);
            // Each key is looked up as an EntityRef: a SupportDroneRef becomes the drone with its
            // Xp, and anything else becomes a drone weapon with Count 1. If several keys are
            // drones the last one wins, and with none _droneData keeps its default.
            foreach (var kv in response.supportDroneData)
            {
                var descr = Env.play.reference.Get<Model.EntityRef>(kv.Key);
                if (descr is Model.SupportDroneRef)
                {
                    _droneData = new Game.Server.SupportDroneData64()
                    {
                            Id = kv.Key,
                        Xp = kv.Value,
                    };
                }
                else
                {
                    droneWeaponsData.Add(new Game.Server.SupportDroneWeaponData64()
                    {
                            Id = kv.Key,
                        Xp = kv.Value,
                        Count = 1
                    });
                }
            }
		    _equippedDroneWeapons = droneWeaponsData;
			_personalContribExp = response.personalContributionExp;

			_trapLevels = response.trapLevels;
		}

	    public Dictionary<string, int> GetRobots ()
	    {
	        return _robots;
	    }

		public IEnumerable<string> GetEquippedWeaponsIds()
		{
			return _equippedWeapons.Keys;
		}

		public long GetEquippedWeaponPower(string equippedWeaponId)
		{
			return _equippedWeapons [equippedWeaponId].power;
		}

		public long GetEquippedWeaponEvolvePower(string equippedWeaponId)
		{
            return _equippedWeapons[equippedWeaponId].techPower;
		}

		public bool IsEquippedWeaponEvolved(string equippedWeaponId)
		{
            return _equippedWeapons[equippedWeaponId].isEvolved;
		}

        public UpgradesData GetBaseUpgrades()
        {
            return _baseUpgrades;
        }

	    public bool GetBan()
	    {
	        return _banned;
	    }

	    public string GetBaseUnitSetId()
	    {
	        return _equippedBaseUnitSet;
	    }

	    public string GetBaseRoomSetId()
	    {
	        return _currentRoomSet;
	    }

		public string GetEquippedBodySkinId()
		{
        	return _equippedBodySkin;
		}

		public SupportDroneData64 GetDroneData ()
		{
		    return _droneData;
		}

		public IEnumerable<SupportDroneWeaponData64> GetDroneEquippedWeapons ()
		{
		    return _equippedDroneWeapons;
		}

		public long GetPersonalContributionExp ()
		{
			return _personalContribExp;
		}

		public int GetTrapLevel (string trapId)
		{
			var trapLevel = 0;
			return _trapLevels.TryGetValue (trapId, out trapLevel) ? trapLevel : 0;
		}
	}
}
