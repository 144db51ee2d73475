/*
 * Defines rewards for missions and events: RewardRef carries currencies, xp, vp and store items,
 * PlacedRewardRef adds a place range, and ScoreRewardRef ties a score threshold to a drop group.
 * RewardRef.CacheReference parses currencies from convertedList and then clears that string. It
 * also resolves store item ids to StoreItemRef objects in the listed order, leaving an empty list
 * when there are none. ScoreRewardRef.Refresh rebuilds its store item ids from the current drop
 * entries.
 */
using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// Ref to in game reward
    /// </summary>
    public class RewardRef : EntityRef
    {
        public List<CurrencyAmount> currencies;

        [ConvertedList(typeof (CurrencyAmount))]
        public string convertedList;
        public int xp;
        public int vp;

        public List<InternedString> store_item_ids;

        public string reward_dialog_prefab_path;

        public List<StoreItemRef> store_items;

        public override void CacheReference(IReference reference)
        {
            base.CacheReference(reference);

            currencies = RefUtils.ReadAll<CurrencyAmount>(convertedList);
            convertedList = null;

            if (store_item_ids != null && store_item_ids.Count > 0)
            {
                store_items = new List<StoreItemRef>();
                var storeItemsDict = reference.GetRefDict<StoreItemRef>();
                foreach (var eachId in store_item_ids)
                {
                    store_items.Add((StoreItemRef) storeItemsDict[eachId]);
                }
            }
            else
            {
                store_items = new List<StoreItemRef>(0);
            }
        }
    }

    public class PlacedRewardRef : RewardRef
    {
        /// <summary>
        /// Range of places this reward covers; PVPEventRef and PVPEventBracketRef order their
        /// rewards by place_from.
        /// </summary>
        public long place_from;
        public long place_to;

        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);
        }
    }

    public class ScoreRewardRef : EntityRef, IOverridableRef
    {
        public List<InternedString> storeItems = new List<InternedString>();

        public long score;
        public float progress; 

        public string drop_group;


        /// <summary>
        /// Keeps only enabled drops in drop_group whose store item id is non-empty and is not none
        /// in any letter case. For example, the ids Item1, NONE and an empty id give just Item1. It
        /// replaces storeItems with a new list in the order GetAll returns.
        /// </summary>
        public void Refresh()
        {
            var drops = reference
                                            .GetAll<DropRef>()
                                            .FindAll(d => d.Get_enabled()
                                                  && d.Get_dropGroup() == drop_group
                                                  && (!InternedString.IsNullOrEmpty(d.Get_storeItemId())
                                                    && (d.Get_storeItemId().ToLower() != "none")));
            storeItems = drops.ConvertAll<InternedString>(d => d.Get_storeItemId());
        }
    }
}
