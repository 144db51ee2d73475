/*
 * Defines PvP event data: events, their brackets and leagues, and the rewards they grant. In
 * CacheReference, an event or bracket resolves its reward id lists into PVPEventRewardRef objects
 * and sorts them so higher-score rewards come first, with zero-score rewards ordered by
 * place_from. An event's clan rewards are sorted by place_from alone. Events also resolve optional
 * Facebook share stories when their ids are set. Rewards are appended to lists created at field
 * initialization.
 */
using System;
using System.Collections.Generic;
using Zenmetor.StringInterning;


namespace Zenmetor.ContractKiller3.Model
{
    /// <summary>
    /// A bracket's entry thresholds, the event it belongs to and its own reward list.
    /// </summary>
    public class PVPEventBracketRef : EntityRef
    {
        public int minVP; 
        public List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();
        public float minSpentMoney;
        public int minAPInParentEvent;
        public string parentEventID;

        public string specialEventID;

        public string leagueId;

        public List<InternedString> reward_ids;
        
        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);

            for (int i = 0; i < reward_ids.Count; i++)
            {
                var rewardId = reward_ids[i];
                var reward = ireference.Find<PVPEventRewardRef>(rewardId);
                rewards.Add(reward);
            }

            // Puts higher scores first, so scores 100 and 300 sort as 300, 100. When both scores
            // are 0, the smaller place_from comes first, so place 1 precedes place 4.
            rewards.Sort((x, y) => { 

                if (x.score < y.score)
                    return 1;
                else if (x.score == 0 && y.score == 0 && x.place_from > y.place_from)
                    return 1;
                else
                    return -1;

            });
        }
    }

    public class PVPEventLeagueRef : EntityRef, ILocRef
    {
        public string icon_path;
		public int priority;

        [LocalizableField]
        public string lid { get; set; }
    }

    public class PVPEventRef : EntityRef, ILocRef
    {
        public List<int> ap_win;
        public int ap_lose;

        public List<PVPEventRewardRef> rewards = new List<PVPEventRewardRef>();
        public List<InternedString> reward_ids;

        public EventType eventType;

        public string rules_prefab;
        [LocalizableField]
        public string lid_rules_title;

        public string clan_rules_prefab;
        [LocalizableField]
        public string clan_lid_rules_title;

        [LocalizableField]
        public string lid { get; set; }

        [LocalizableField]
        public string lid_clan { get; set; }

        public List<InternedString> clan_reward_ids;
        public List<PVPEventRewardRef> clanRewards = new List<PVPEventRewardRef>();

        public InternedString facebook_win_story_id;
        public InternedString facebook_win_streak_story_id;

        public FacebookShareRef facebookWinStory;
        public FacebookShareRef facebookWinStreakStory;

        public override void CacheReference(IReference ireference)
        {
            base.CacheReference(ireference);

            // Reward ids are optional here; without them the list stays empty.
            if (reward_ids != null)
            {
                for (int i = 0; i < reward_ids.Count; i++)
                {
                    var rewardId = reward_ids[i];
                    var reward = ireference.Find<PVPEventRewardRef>(rewardId);
                    rewards.Add(reward);
                }
            }
                
            // Uses the same ordering as bracket rewards: higher score first, and zero-score
            // rewards by ascending place_from.
            rewards.Sort((x, y) => { 

                if (x.score < y.score)
                    return 1;
                else if (x.score == 0 && y.score == 0 && x.place_from > y.place_from)
                    return 1;
                else
                    return -1;

            });

            if (clan_reward_ids != null)
            {
                for (int i = 0; i < clan_reward_ids.Count; i++)
                {
                    var rewardId = clan_reward_ids[i];
                    var reward = ireference.Find<PVPEventRewardRef>(rewardId);
                    clanRewards.Add(reward);
                }
            }

            // Clan rewards ignore score and sort by ascending place_from, so 5, 1, 3 becomes 1, 3,
            // 5.
            clanRewards.Sort((x, y) => {
                if (x.place_from > y.place_from)
                    return 1;
                else
                    return -1;
            });

            // Stories are looked up only for non-empty ids, so an unset id leaves the field null.
            if (!InternedString.IsNullOrEmpty(facebook_win_story_id))
            {
                facebookWinStory = ireference.Find<FacebookShareRef>(facebook_win_story_id);
            }
            if (!InternedString.IsNullOrEmpty(facebook_win_streak_story_id))
            {
                facebookWinStreakStory = ireference.Find<FacebookShareRef>(facebook_win_streak_story_id);
            }
        }
    }

    /// <summary>
    /// A placed reward with a score used for ranking and tags for the event.
    /// </summary>
    public class PVPEventRewardRef : PlacedRewardRef
    {
        public long score;
        public List<string> event_tags = new List<string>();
        public float progress;
    }
}
