/*
 * Caches the base rules' contribution level map and max level ref on first use, then answers level
 * queries from them. These cover the current level, the next level capped at the max, lookup by
 * level number, and a gameplay effects list read from reference data under a fixed id.
 */
using System.Collections.Generic;
using Zenmetor.Events;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Game.Server;

namespace Zenmetor.ContractKiller3.Game.Server
{
    public class ClientPersonalRules : PersonalRules
    {
        private const string PERSONAL_CONTRIB_GAMEPLAY_EFFECTS_LIST_COMMON_REF_ID   = "personal_contribution_gameplay_effects_list";

        /// <summary>
        /// Filled on the first call and never reset here, so later changes to the base result are
        /// not seen.
        /// </summary>
        private Dictionary<int, PersonalContributionLevelRef> _levelMap;
        /// <summary>
        /// If the base returns null, it is asked again on every call.
        /// </summary>
        private PersonalContributionLevelRef                  _maxContributionLevelRef;

        public ClientPersonalRules( PlayRules playRules )
            : base( playRules )
        {
        }

        public override Dictionary<int, PersonalContributionLevelRef> GetContributionLevelRefs()
        {
            if ( _levelMap == null )
            {
                _levelMap = base.GetContributionLevelRefs();
            }

            return _levelMap;
        }

        public override PersonalContributionLevelRef GetMaxLevelRef()
        {
            if ( _maxContributionLevelRef == null )
            {
                _maxContributionLevelRef = base.GetMaxLevelRef();
            }

            return _maxContributionLevelRef;
        }

        public int GetContributionLevel()
        {
            PersonalContributionLevelRef levelRef = GetContributionLevelRef();
            return levelRef.level;
        }
        
        public PersonalContributionLevelRef GetNextLevelInfo()
        {
            int nextLevel = GetNextLevel();
            return GetContributionLevelRefByLevel( nextLevel );
        }
        
        public int GetNextLevel()
        {
            int level = GetContributionLevel();
            // Capped at the max. Example: with max 10, level 10 gives 10 and level 4 gives 5.
            return level == GetMaxLevelRef().level ? level : level + 1;
        }

        public PersonalContributionLevelRef GetContributionLevelRefByLevel( int level )
        {
            Dictionary<int, PersonalContributionLevelRef> levelRefMap = GetContributionLevelRefs();

            // Returns null for a level missing from the map, so GetNextLevelInfo returns null when
            // level numbers have gaps.
            return !levelRefMap.ContainsKey( level ) ? null : levelRefMap[ level ];
        }

        public List<string> GetGameplayEffectsFromContribution()
        {
            return RefUtils.GetListOfString( _playRules.reference, PERSONAL_CONTRIB_GAMEPLAY_EFFECTS_LIST_COMMON_REF_ID );
        }
    }
}
