/*
 * Holds plain data entries for armor, base parameters, body part sets, categories, chase rewards
 * and drone appearances, each extending EntityRef. ChaseItemsRef is the only class with loading
 * logic: during caching it turns its reward ids into ScoreRewardRef objects ordered by score.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
    public class ArmorRef : EntityRef, IAlwaysAddableRef
    {
        public float damage_reduction;
        public int durability;
    }

    public class BaseParameterRef : EntityRef, ILocRef
    {

        [LocalizableField]
        public string lid { get; set; }
    }
    public class BodyPartsSetRef : EntityRef
    {
        public List<string> parts_prefabs;
    }
    public class CategoryRef : EntityRef, ILocRef
    {

        [LocalizableField]
        public string lid { get; set; }

        [LocalizableField]
        public string lid_description;
        [LocalizableField]
        public string lid_higher_power_required;

        public bool in_store = false;

        public string icon_path;
    }
    public class ChaseItemsRef : EntityRef
    {
        public List<string> rewardsList;

        public List<ScoreRewardRef> rewards = new List<ScoreRewardRef>();

        /// <summary>
        /// Resolves each id in rewardsList order, appends the result to rewards, then sorts
        /// ascending by score. For example, scores 500, 100 and 250 end up as 100, 250, 500.
        /// </summary>
        public override void CacheReference(IReference iReference)
        {
            base.CacheReference(iReference);
            for (int i = 0; i < rewardsList.Count; i++)
            {
                var rewardRef = iReference.Get<ScoreRewardRef>(rewardsList[i]);
                rewards.Add(rewardRef);
            }
            rewards.Sort(delegate(ScoreRewardRef a, ScoreRewardRef b) { return a.score.CompareTo(b.score); });
        }
    }

    public class DroneAppearanceRef : EntityRef, IMultiplePacksRef
    {
        public string enemy_appearance_tag;
        public string navmesh_id;
        public string prefab_id;

        public List<InternedString> pack_id { get; set; }
    }
}
