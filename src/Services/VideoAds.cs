/*
 * Handles video ad bookkeeping as a game service. While an ad plays, it mutes music and sounds and
 * sets Env.nativeViewSemaphoreLocked. When the ad ends, it restores both, fires the completion
 * callbacks and rechecks partner currency once the play state is loaded. Outside gameplay, mail
 * with the subjects "Currency" and "CVAOffer" is turned into partner currency and rewards. StartUp
 * loads the limit-ad-tracking prompt settings and reloads them whenever Env.referenceAssigned
 * fires, and ShutDown undoes that and the mail subscription.
 */
using System.Collections.Generic;
using System;
using Analytics;
using Zenmetor.ContractKiller3;
using zenmetor.Telbeto;
using Zenmetor.SoundManager;
using UnityEngine;
using System.Linq;
using Zenmetor.Localization;
using Zenmetor.ContractKiller3.Model;

namespace Services
{
	public class VideoAds : Service, Message.ISubscriber, MessageMailReceived.ISubscriber
	{
		[Serializable]
		public class CustomIdJson
		{
			public string playerId;

			public string analyticDeviceId;

			public string analyticGameName;
		}

		/// <summary>
		/// Same text as the PlayerPrefs key that PleaseTurnOffLat writes.
		/// </summary>
		private const string ASK_TO_TURN_OFF_LAT_DAY = "last_lat_asking";

		private const string LAT_ASK_GRACE_DAYS = "lat_ask_ios10_nonspender_grace_days";

		private const string LAT_ASK_THROTTLED = "lat_ask_ios10_nonspender_throttled";

		/// <summary>
		/// VideoFinishedAction stays set after firing. The two callbacks below are cleared after
		/// each use and must be set again for each video.
		/// </summary>
		public System.Action VideoFinishedAction;

		public System.Action OnCVAVideoFinishedAction;

		public System.Action OnAdColonyRewardAction;

		/// <summary>
		/// Volumes saved by DisableSounds; they mean something only while _soundsDisabled is true.
		/// </summary>
		private float _volumeMusic;

		private float _volumeSounds;

		private bool _watchCVAVideo;

		private bool _watchConversionVideo;

		/// <summary>
		/// Guards DisableSounds and EnableSounds, so repeated calls neither overwrite the saved
		/// volumes with zero nor restore stale ones.
		/// </summary>
		private bool _soundsDisabled;

		private bool _latAskThrottled;

		private int _latAskGracePeriod;

		public bool offerEnabled
		{
			get
			{
				return _soundsDisabled;
			}
		}

		public void Open()
		{
		}

		public void ShowAdColonyVideoAvailableByZone(string zone_id, bool isCVA)
		{
		}

		public bool IsVideosAvailable()
		{
			return false;
		}

		public bool IsAdColonyVideoAvailableByZone(string zone_id)
		{
			return false;
		}

		public void Subscribe()
		{
			GameMessenger.Get<MessageMailReceived>().Subscribe(this);
		}

		public void Unsubscribe()
		{
			GameMessenger.UnsubscribeFromAll(this);
		}

		public void CheckCurrency()
		{
			if (Env.flags.Has(EnvFlags.PlayStateLoaded))
			{
				Env.play.CheckPartnerCurrency();
			}
		}

		public bool CanAskForTurnOffLat(bool ignoreGrace = true)
		{
			return _latAskThrottled && false;
		}

		/// <summary>
		/// The day is stored only when grace is not ignored, and the dialog appears either way.
		/// </summary>
		public void PleaseTurnOffLat(bool ignoreGrace = true)
		{
			if (!ignoreGrace)
			{
				// This stores whole days since the epoch of DateTime.
				PlayerPrefs.SetInt("last_lat_asking", (int)(Env.serverTime.UtcNow.Ticks / TimeSpan.TicksPerDay));
			}
			StandardDialog.CreateOK(Strings.GetString("LID_PLEASE_TURN_OFF_LAT_TITLE"), Strings.GetString("LID_PLEASE_TURN_OFF_LAT_TEXT"), null);
		}

		/// <summary>
		/// The settings load now and again on each reference assignment, and ShutDown removes the
		/// same handler.
		/// </summary>
		public override void StartUp()
		{
			base.StartUp();
			_soundsDisabled = false;
			LatAskInit();
			Env.referenceAssigned += LatAskInit;
			Subscribe();
			CheckCurrency();
		}

		public override void ShutDown()
		{
			Env.referenceAssigned -= LatAskInit;
			Unsubscribe();
			base.ShutDown();
		}

		public override void OnApplicationPause(bool pause)
		{
			// Server time is marked invalid on both pause and resume, but currency is rechecked
			// only on resume outside gameplay.
			Env.flags.Reset(EnvFlags.HasValidServerTime);
			if (!pause && !Env.flags.Has(EnvFlags.GameplayRunning))
			{
				CheckCurrency();
			}
		}

		public void OnMailReceived(IEnumerable<MailMessage> messages)
		{
			// Mail is ignored while gameplay runs and a screens manager exists. The messages
			// sequence is filtered several times, so it must be safe to enumerate repeatedly.
			if (Env.flags.Has(EnvFlags.GameplayRunning) && ScreensManager.Instance != null)
			{
				return;
			}
			if (messages.Where((MailMessage m) => m.subject == "Currency").Any())
			{
				Env.play.AddPartnerCurrencyFrom(messages.Where((MailMessage m) => m.subject == "Currency"));
			}
			if (messages.Where((MailMessage m) => m.subject == "CVAOffer").Any())
			{
				Env.play.AddRewardFrom(messages.Where((MailMessage m) => m.subject == "CVAOffer"));
			}
		}

		private void OnVideoStarted()
		{
			DisableSounds();
			Env.nativeViewSemaphoreLocked = true;
		}

		private void OnVideoFinished()
		{
			EnableSounds();
			Env.nativeViewSemaphoreLocked = false;
			LangUtils.InvokeEvent(VideoFinishedAction);
			Env.videoAds.CheckCurrency();
		}

		private void OnReward(uint i)
		{
		}

		private void OnAdColonyStarted()
		{
			// Conversion videos are logged under the partner's enum name, and all other videos as
			// "MoreGamesNonCVA".
			Env.gameAnalytics.AD__AD_DISPLAY(AD_Partners.ADCOLONY, _watchConversionVideo ? AD_Partners.ADCOLONY.ToString() : "MoreGamesNonCVA");
			Env.crittercism.LeaveBreadcrumb("vid_adcolony_show");
			DisableSounds();
			Env.nativeViewSemaphoreLocked = true;
		}

		private void OnAdColonyFinished(bool adShown)
		{
			Env.crittercism.LeaveBreadcrumb("vid_adcolony_hode");
			// The CVA callback runs only if a CVA video was actually shown, with a WAIT offer
			// dialog in its place when no callback is set. The callback and the flag are reset in
			// every case.
			if (_watchCVAVideo && adShown)
			{
				if (OnCVAVideoFinishedAction != null)
				{
					OnCVAVideoFinishedAction();
				}
				else
				{
					CVAOfferDialog.Create(null, CVAOfferDialog.DialogType.WAIT);
				}
			}
			OnCVAVideoFinishedAction = null;
			_watchCVAVideo = false;
			EnableSounds();
			Env.nativeViewSemaphoreLocked = false;
		}

		private void OnAdColonyReward(bool success, string name, int amount)
		{
			// Only conversion videos end the watch registration. They then trigger the reward
			// callback, or a currency check when no callback is set.
			if (_watchConversionVideo)
			{
				Env.gameAnalytics.RegisterEndWatchingVideo();
				if (OnAdColonyRewardAction != null)
				{
					OnAdColonyRewardAction();
				}
				else
				{
					CheckCurrency();
				}
			}
			OnAdColonyRewardAction = null;
			_watchConversionVideo = false;
		}

		private void OnFlurryAdsStarted()
		{
			Env.gameAnalytics.AD__AD_DISPLAY(AD_Partners.FLURRYADS, _watchConversionVideo ? AD_Partners.FLURRYADS.ToString() : "MoreGamesNonCVA");
			Env.crittercism.LeaveBreadcrumb("vid_flurryads_show");
			DisableSounds();
			Env.nativeViewSemaphoreLocked = true;
		}

		private void OnFlurryAdsFinished()
		{
			Env.crittercism.LeaveBreadcrumb("vid_flurryads_hide");
			// Unlike the OnAdColony* path, this path checks currency after every finished ad.
			CheckCurrency();
			EnableSounds();
			Env.nativeViewSemaphoreLocked = false;
		}

		private void OnFlurryAdsReward(uint amount)
		{
			if (_watchConversionVideo)
			{
				Env.gameAnalytics.RegisterEndWatchingVideo();
				CheckCurrency();
			}
			_watchConversionVideo = false;
		}

		private void DisableSounds()
		{
			if (!_soundsDisabled)
			{
				_soundsDisabled = true;
				_volumeMusic = SoundManager.Instance.VolumeMusic;
				_volumeSounds = SoundManager.Instance.VolumeSounds;
				SoundManager.Instance.VolumeMusic = 0f;
				SoundManager.Instance.VolumeSounds = 0f;
			}
		}

		private void EnableSounds()
		{
			if (_soundsDisabled)
			{
				_soundsDisabled = false;
				SoundManager.Instance.VolumeMusic = _volumeMusic;
				SoundManager.Instance.VolumeSounds = _volumeSounds;
			}
		}

		private void LatAskInit()
		{
			// Falls back to a 7-day grace period and no throttling when the reference lacks these
			// keys.
			_latAskGracePeriod = RefUtils.GetIntOrDefault(Env.play.reference, "lat_ask_ios10_nonspender_grace_days", 7);
			_latAskThrottled = RefUtils.GetBoolOrDefault(Env.play.reference, "lat_ask_ios10_nonspender_throttled", false);
		}
	}
}
