/*
 * Ad service that declares string keys for first-ad time, daily maximum, cooldown, money-spent
 * threshold and watch counters, plus matching fields; Open returns immediately unless
 * _doMobAdsEnabled is set.
 */
using Zenmetor.UnityBuildSystem;
using UnityEngine;

namespace Services
{
    public class DoMobAds : Service
    {
        const string DoMobAdsFirstAdShowTime = "do_mob_ads_first_ad_show_time";
        const string DoMobAdsMaxAdsPerDay = "do_mob_ads_max_ads_per_day";
        const string DoMobAdsCooldown = "do_mob_ads_cooldown_seconds";
        const string DoMobAdsRealMoneySpentThreshold = "do_mob_ads_real_money_spent_threshold";
        const string DoMobAdsGameFirstStarted = "DO_MOB_ADS_GAME_FIRST_STARTED";
        const string DoMobAdsLastAdShown = "DO_MOB_ADS_LAST_SHOWN";
        const string DoMobAdsWatchedToday = "DO_MOB_ADS_WATCHED_COUNT";
        const string DoMobAdsWatchedCounterChangedDate = "DO_MOB_ADS_WATCHED_COUNTER_CHANGED_DATE";

        float _cooldown;
        float _moneySpentThreshold;
        float _timeInGame;
        int _maxCount;

        bool _doMobAdsEnabled;

        public DoMobAds()
        {
        }

        /// <summary>
        /// Only this class can set IsAdsAvailable, and StartUp does not touch it.
        /// </summary>
        public bool IsAdsAvailable
        {
            private set;
            get;
        }

        /// <summary>
        /// Reports the same _doMobAdsEnabled flag that Open checks.
        /// </summary>
        public bool IsEnabled()
        {
            return _doMobAdsEnabled;
        }

        public void Open(string placement)
        {
            if(!_doMobAdsEnabled)
            {
                return;
            }
        }

        /// <summary>
        /// Adds nothing beyond the base Service start-up.
        /// </summary>
        public override void StartUp()
        {
            base.StartUp();
        }
    }
}
