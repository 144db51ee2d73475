/*
 * Holds a player's saved game state. Lists arrive as delimited strings and are parsed once in
 * CacheReference into arrays and dictionaries, which the getters return. Currencies are read from
 * convertedList, and that string is cleared afterwards. Each parse step first assigns an empty
 * collection and swallows any exception. So after CacheReference every getter returns a non-null
 * collection even when its source string is missing or malformed, though a malformed entry can
 * leave a partial result.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Zenmetor.ContractKiller3.Model
{
    public class GameStateRef : EntityRef
    {
        public List<CurrencyAmount> currencies;

        [ConvertedList(typeof (CurrencyAmount))]
        public string convertedList;
        public int xp;
        public int level;
        public int level_percent;
        public int pvp_energy;
        public int supply_count;

        public string base_unit_set;
        public string weapons;
        public string weapon_upgrades;

        public string body_skins;
        
        public string consumables;

        public string completed_missions;
        public string tutorial_step;

        /// <summary>
        /// Parsed caches filled by CacheReference; the getters return these instances directly, so
        /// callers share them.
        /// </summary>
        private string[] _weapons;
        private string[] _bodySkins;
        private Dictionary<string, List<string>> _weaponUpgrades;
        private Dictionary<string, int> _consumables;
        private string[] _completedMissions;

        public IEnumerable<string> GetWeapons()
        {
            return _weapons;
        }

        public Dictionary<string, List<string>> GetWeaponUpgrades()
        {
            return _weaponUpgrades;
        }

        public IEnumerable<string> GetConsumables()
        {
            return _consumables.Keys;
        }

        public IEnumerable<string> GetBodySkins()
        {
            return _bodySkins;
        }

        public IEnumerable<string> GetCompletedMissions()
        {
            return _completedMissions;
        }

        /// <summary>
        /// Returns 0 for a consumable that was not parsed, because TryGetValue leaves the out value
        /// at its default.
        /// </summary>
        public int GetConsumableCount(string consumable)
        {
            int result = 0;
            _consumables.TryGetValue(consumable, out result);

            return result;
        }

        /// <summary>
        /// The cache steps are independent, so a failure in one leaves the others filled.
        /// </summary>
        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);

            currencies = RefUtils.ReadAll<CurrencyAmount>(convertedList);
            convertedList = null;
            CacheWeapons();
            CacheWeaponUpgrades();
            CacheConsumables();
            CacheSkins();
            CacheCompletedMissions();
        }

        private void CacheWeapons()
        {
            _weapons = new string[0];
            try
            {
                if (weapons != null)
                {
                    // Splits on commas and drops empty entries, so a,,b gives two names.
                    _weapons = weapons.Split(new string[] {","}, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception)
            {
            }
        }

        private void CacheSkins()
        {
            _bodySkins = new string[0];
            try
            {
                if (body_skins != null)
                {
                    _bodySkins = body_skins.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The format is weapon,upgrade pairs separated by semicolons, and pairs for the same
        /// weapon are gathered in one list. For example, w1,u1;w1,u2;w2,u3 gives w1 to [u1, u2] and
        /// w2 to [u3]. Text after a second comma in a pair is ignored. A pair without a comma
        /// throws, which ends parsing but keeps the pairs read before it.
        /// </summary>
        private void CacheWeaponUpgrades()
        {
            _weaponUpgrades = new Dictionary<string, List<string>>();
            try
            {
                if (weapon_upgrades != null)
                {
                    var wUpgrades = weapon_upgrades.Split(new string[] {";"}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string wUp in wUpgrades)
                    {
                        var parts = wUp.Split(new[] {','});
                        List<string> existUpgrades;
                        if (!_weaponUpgrades.TryGetValue(parts[0], out existUpgrades))
                        {
                            existUpgrades = new List<string>();
                            _weaponUpgrades.Add(parts[0], existUpgrades);
                        }
                        existUpgrades.Add(parts[1]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The format is name=count entries separated by commas, so ammo=3,med=1 gives ammo 3 and
        /// med 1. A non-numeric count or a repeated name makes Parse or Add throw, which stops
        /// parsing but keeps the entries added before it.
        /// </summary>
        private void CacheConsumables()
        {
            _consumables = new Dictionary<string, int>();
            try
            {
                if (consumables != null)
                {
                    var cons = consumables.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string con in cons)
                    {
                        var parts = con.Split(new[] {'='});
                        _consumables.Add(parts[0], Int32.Parse(parts[1]));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void CacheCompletedMissions()
        {
            _completedMissions = new string[0];
            try
            {
                // An empty string yields the empty array either way; the length check only skips
                // the Split.
                if (completed_missions != null && completed_missions.Length > 0)
                {
                    _completedMissions = completed_missions.Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
