/*
 * Video service exposing a VideoFinishedAction callback, availability flags and an Open that
 * returns at once unless _doMobVideoEnabled is set; StartUp turns offerEnabled off after the base
 * start-up.
 */
using Zenmetor.ContractKiller3.Model;
using Zenmetor.UnityBuildSystem;
using System;
using UnityEngine;

namespace Services
{
    public class DoMobVideo : Service
    {
        const string DoMobVideosReward = "do_mob_video_reward_amount";
        const string DoMobVideoAvailableDate = "DO_MOB_VIDEO_AVAILABLE_DATE";

        /// <summary>
        /// Public delegate field, so any caller may assign or invoke it; it is null until assigned.
        /// </summary>
        public Action VideoFinishedAction;

        int _maxCount;

        float _volumeMusic;
        float _volumeSounds;

        bool _doMobVideoEnabled;

        public DoMobVideo()
        {
        }

        public bool offerEnabled
        {
            private set;
            get;
        }

        public bool IsVideosAvailable
        {
            private set;
            get;
        }

        public bool IsEnabled()
        {
            return _doMobVideoEnabled;
        }

        public void Open()
        {
            if (!_doMobVideoEnabled)
            {
                return;
            }
        }

        public override void StartUp()
        {
            base.StartUp();

            offerEnabled = false;
        }
    }
}
