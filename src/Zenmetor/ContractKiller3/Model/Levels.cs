/*
 * Defines level tables. PersonalContributionLevelRef gives an xp requirement and a bridge count
 * per level. PlayerLevelRef gives experience, health, PvP find prices and an optional reward per
 * player level; it resolves that reward while caching and orders levels by level_index, which
 * GetAllSorted relies on.
 */
using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Model
{
    public class PersonalContributionLevelRef : EntityRef, ILevelRef, ILocRef
    {
        public long xp_req;

        public int maxBridgesCount;

        #region ILevelRef

        public int level { get; set; }

        #endregion

        [LocalizableField]
        public string lid { get; set; }
    }

    public class PlayerLevelRef : EntityRef
    {
        public int level_index;
        public int level_experience;
        public long level_health;
        public string level_reward_id;
        public List<int> pvp_find_prices;

        public RewardRef level_reward;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            // The exact lowercase string none means no reward and leaves level_reward null; any
            // other id is resolved as a RewardRef.
            if (level_reward_id.Equals("none"))
            {
                level_reward = null;
            }
            else
            {
                level_reward = reference.Get<RewardRef>(level_reward_id);
            }
        }

        public override int CompareTo(EntityRef another)
        {
            PlayerLevelRef asPlayerLevel = another as PlayerLevelRef;
            if (asPlayerLevel == null)
            {
                return 0;
            }
            return level_index.CompareTo(asPlayerLevel.level_index);
        }

        /// <summary>
        /// Copies the entries into a new list before sorting, so the reference's own collection
        /// keeps its order. Indexes 3, 1, 2 come back as 1, 2, 3.
        /// </summary>
        public static List<PlayerLevelRef> GetAllSorted(IReference reference)
        {
            var allLevels = reference.GetAll<PlayerLevelRef>();

            var sortedLevels = new List<PlayerLevelRef>(allLevels);

            sortedLevels.Sort();

            return sortedLevels;
        }
    }
}
