/*
 * Drives the top bar of the menu screens: player level and experience, currency counters, energy,
 * the back, bank and settings buttons, and a notification badge. Start fills the counters, energy
 * and experience from Env.play, then subscribes to GameMessenger messages whose handlers each
 * refresh one part. OnDestroy removes those subscriptions and the helpShift handler. Init is
 * called per screen to set the back action and title, and it plays the slide and fade intro only
 * on its first call. Update periodically re-checks the badge, the bank button highlight and the
 * energy bar variant.
 */
using System;
using System.Collections.Generic;
using Zenmetor.MessageBus;
using Zenmetor.UIAnimation;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;
using ZenmetorUnity.Wrapper;


namespace Zenmetor.ContractKiller3
{
public class TopBoard : MonoBehaviour, CurrencyAmountChangedMessage.ISubscriber, Message.ISubscriber,
                            MessageBaseUpgraded.ISubscriber, MessageCurrencyMode.ISubscriber,
                            MessageEnergyChanged.ISubscriber, MessageEnergyRestoreTimeRemaining.ISubscriber,
                            MessageExperienceChanged.ISubscriber, MessageFourthCurrencyVisibility.ISubscriber,
                            MessageIAPPurchaised.ISubscriber, MessageRewardEventsChanged.ISubscriber,
                            MessageRobotokensVisibility.ISubscriber
{
#region ----- SubObjects ------

    public LabelLocalization LvlLabel;
    public UISlider ExpProgressBar;

    public LabelLocalization Title;

    public GameObject RegularCurrencies;
    public LabelLocalization SoftCurrencyLabel;
    public LabelLocalization ThirdCurrencyLabel;
    public LabelLocalization ThirdCurrencyMaxLabel;
    public GameObject ThirdCurrencyIcon;
    public UISlider ThirdCurrencyBar;

    public GameObject EliteCurrencies;
    public LabelLocalization NanocrystalsLabel;
    public LabelLocalization NanomaterialsLabel;

    public LabelLocalization HardCurrencyLabel;
	
    public GameObject FourthCurrency;
    public LabelLocalization FourthCurrencyLabel;
    public GameObject Robotokens;
    public LabelLocalization RobotokensLabel;

    public UITimerLabel EnergyTimer;
    public GameObject EnergyBar3;
    public GameObject EnergyBar6;
	
    public GameObject BackButton;
    public LockableButton BankButton;
    public LockableButton SettingsButton;
    public GameObject HelpShiftBadge;
    public LabelLocalization HelpShiftBadgeLabel;


#endregion -- SubObjects ------

#region ----- Fields --------

    public HideablePanel hideablePanel;
    private bool _backButtonEnabled;
    private Action _onBackEvent;
    /// <summary>
    /// Holds the last badge total written. Starting at -1 makes the first UpdateHSBadge call with a
    /// non-negative total update the badge.
    /// </summary>
    private int _settingsHaveUnreadedMessages = -1;

    private DoRarely _hsDoRarely = new DoRarely();

    /// <summary>
    /// Maps each currency id to its counter label. InitCurrencies builds it once, and it routes
    /// CurrencyAmountChanged messages to the right label.
    /// </summary>
    private Dictionary<string, LabelLocalization> _currencyToLabel;

    /// <summary>
    /// Set by the first Init so the intro animations play once per instance.
    /// </summary>
    private bool _activated;

#endregion -- Fields --------

#region ----- Public methods --------

    /// <summary>
    /// The map is built only once. If two rules getters return the same id, the later assignment
    /// wins and the earlier label gets no updates.
    /// </summary>
    private void InitCurrencies()
    {
        if (_currencyToLabel != null)
            return;

        CurrencyRules rules = Env.play.rules.GetCurrencyRules();
        _currencyToLabel = new  Dictionary<string, LabelLocalization>();
        _currencyToLabel[rules.GetSCCurrency().id] = SoftCurrencyLabel;
        _currencyToLabel[rules.GetTCCurrency().id] = ThirdCurrencyLabel;
        _currencyToLabel[rules.GetHCCurrency().id] = HardCurrencyLabel;
        _currencyToLabel[rules.GetFCCurrency().id] = FourthCurrencyLabel;
        _currencyToLabel[rules.GetRobotokensCurrency().id] = RobotokensLabel;

        _currencyToLabel[rules.GetNanocrystals().id] = NanocrystalsLabel;
        _currencyToLabel[rules.GetNanomaterials().id] = NanomaterialsLabel;
    }

    /// <summary>
    /// Back is enabled before SetBackAction runs, because SetBackAction hides the back button while
    /// _backButtonEnabled is false.
    /// </summary>
    public void Init(Action onBack, string titleLid)
    {
        InitCurrencies();
        SetBackButtonEnabled(true);
        SetBackAction(onBack);
        SetTitle(titleLid);
        UpdateExp();

        if (!_activated)
        {
            _activated = true;

            // Intro animations run only when uiAnimationsLod is above 0. AddMissingComponent
            // reuses a component already on the object.
            if (Env.qualitySettings.Quality.currentQuality.uiAnimationsLod > 0)
            {
                // Top animation
                UIAnimationMoveHere topMoveHereAnim = gameObject.AddMissingComponent<UIAnimationMoveHere>();
                topMoveHereAnim.Setup(0, 180, 0, 0.5f, Interpolators.EasingType.CircularOut);
                topMoveHereAnim.ForcePlay();

                // Fade panel animation
                UIAnimationAlphaPanel fadePanelAnim = gameObject.AddMissingComponent<UIAnimationAlphaPanel>();
                fadePanelAnim.Setup(0, 1, 0, 0.3f, Interpolators.EasingType.Linear);
                fadePanelAnim.ForcePlay();
            }
        }

        // A bank disabled by the tutorial is locked and its highlight is stopped.
        bool bankDisabled = TutorialProps.BankDisabled;
        BankButton.SetLocked(bankDisabled);
        if (bankDisabled)
        {
            AnimateBankButton(false);
        }

        bool storeLocked = TutorialProps.StoreLocked;
        SettingsButton.SetLocked(storeLocked);

        // Set on each Init and cleared in OnDestroy.
        CustomAndroidUtils.inMainMenu = true;
    }

    /// <summary>
    /// Disabling also clears the back action. Re-enabling therefore needs a new SetBackAction call
    /// before the button shows again.
    /// </summary>
    public void SetBackButtonEnabled(bool buttonEnabled)
    {
        _backButtonEnabled = buttonEnabled;
        if (!_backButtonEnabled)
        {
            SetBackAction(null);
        }
    }

    /// <summary>
    /// The button is visible only when an action is set and back is enabled.
    /// </summary>
    public void SetBackAction(Action onBack)
    {
        _onBackEvent = onBack;
        bool activate = _onBackEvent != null;
        if (!_backButtonEnabled)
        {
            activate = false;
        }
        BackButton.SetActive(activate);
    }

    public Action GetCurrentBackAction()
    {
        return _onBackEvent;
    }

    public void SetSettingsButton(bool enable)
    {
        SettingsButton.gameObject.SetActive(enable);
    }

    public void SetTitle(string titleLid)
    {
        Title.nonLocalizedText = Localization.Strings.GetString(titleLid);
    }

    public void Show(bool value)
    {
        hideablePanel.Show(value);
    }

    /// <summary>
    /// Static, so it can run without a TopBoard instance. It preloads the video ad when the ad
    /// wrapper exists and the ad isn't preloaded yet. It then asks the IAP wrapper for owned items
    /// and creates BankDialog through CheckConnectionAndInvoke.
    /// </summary>
    public static void OpenBank()
    {
        if(AAds_Wrapper.Instance != null)
        {
            if(!AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads"))
                AAds_Wrapper.Instance.PreloadVideoAd("videoads");
        }
        AIAP_Wrapper.Instance.QueryOwnedItems();

        Env.play.CheckConnectionAndInvoke( () => { BankDialog.Create(); });
    }

#endregion -- Public methods --------

#region ----- Unity3d lifecycle methods -----

    /// <summary>
    /// The displays are refreshed before subscribing. This also builds _currencyToLabel, so
    /// OnCurrencyAmountChanged can rely on it. FourthCurrency and Robotokens stay hidden until
    /// their visibility messages arrive, and the regular currency group is shown by default.
    /// </summary>
    private void Start()
    {
        UpdateCurrencies();
        UpdateEnergy();
        UpdateExp();

        GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
        GameMessenger.Get<MessageEnergyChanged>().Subscribe(this);
        GameMessenger.Get<MessageEnergyRestoreTimeRemaining>().Subscribe(this);
        GameMessenger.Get<MessageExperienceChanged>().Subscribe(this);
        GameMessenger.Get<MessageBaseUpgraded>().Subscribe(this);
        GameMessenger.Get<MessageFourthCurrencyVisibility>().Subscribe(this);
        GameMessenger.Get<MessageRobotokensVisibility>().Subscribe(this);
        GameMessenger.Get<MessageCurrencyMode>().Subscribe(this);
        GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
        GameMessenger.Get<MessageRewardEventsChanged>().Subscribe(this);

        SetHelpShiftNotification(Env.helpShift.NotificationsCount);
        Env.helpShift.onNotificationsChangeCount += SetHelpShiftNotification;

        FourthCurrency.SetActive(false);
        Robotokens.SetActive(false);

        OnMessageCurrencyMode(MessageCurrencyMode.Mode.Regular);

        UpdateBankButtonAnimation();
    }

    /// <summary>
    /// Undoes the inMainMenu flag set by Init and the handlers added in Start.
    /// </summary>
    private void OnDestroy()
    {
    	CustomAndroidUtils.inMainMenu = false;

        Env.helpShift.onNotificationsChangeCount -= SetHelpShiftNotification;
        GameMessenger.UnsubscribeFromAll(this);
    }

#endregion ---- Unity3d lifecycle methods -----

#region --------- Event handlers ------------

    /// <summary>
    /// Back runs only while it is enabled and while ScreensManager allows switching screens.
    /// </summary>
    public void OnBackTapped()
    {
        if (_backButtonEnabled)
        {
            if (ScreensManager.Instance.IsSwitchEnabled)
            {
                _onBackEvent();
            }
        }
    }

    public void OnIAPPurchaised()
    {
        CheckMaxEnergyBonus();
    }

    public void OnRewardEventsChanged()
    {
        UpdateBankButtonAnimation();
    }

    /// <summary>
    /// Ids without a mapped label are ignored.
    /// </summary>
    public void OnCurrencyAmountChanged(string currency, long amount)
    {
        LabelLocalization label;
        if (!_currencyToLabel.TryGetValue(currency, out label))
            return;

        UpdateCurrencyLabel(currency, label, amount);
    }

    public void OnFourthCurrencyVisibilityChanged(bool visible)
    {
        FourthCurrency.SetActive(visible);
    }

    public void OnRobotokensVisibilityChanged(bool visible)
    {
        Robotokens.SetActive(visible);
    }

    /// <summary>
    /// Exactly one of the regular and elite currency groups is active at a time.
    /// </summary>
    public void OnMessageCurrencyMode(MessageCurrencyMode.Mode mode)
    {
        bool regular = (mode == MessageCurrencyMode.Mode.Regular);
        RegularCurrencies.SetActive(regular);
        EliteCurrencies.SetActive(!regular);
    }

    public void OnEnergyChanged(int amount)
    {
        UpdateEnergy(amount);
    }

    /// <summary>
    /// Negative times are ignored and leave the timer as it is.
    /// </summary>
    public void OnEnergyRestoreTimeRemaining(int time)
    {
        if (time >= 0)
        {
            EnergyTimer.UpdateTimer(time);
        }
    }

    public void OnExperienceChanged(int exp)
    {
        UpdateExp();
    }

    public void OnBaseUpgraded()
    {
        UpdateCurrencies();
    }

    public void OnEnergyPressed()
    {
        if (!TutorialProps.IgnoreEnergyButton)
        {
            EnergyDialog.Create();
        }
    }

    public void OnPlusPressed()
    {
        OpenBank();
    }

    /// <summary>
    /// Passes the currency's lid to HintForUIElement.ShowHint over the root widget. It returns
    /// silently when either component is missing, when the icon's currencyId resolves to no
    /// CurrencyRef, or when the lid is empty.
    /// </summary>
    public void OnCurrencyHint(GameObject goRootWidget, GameObject goIconRoot)
    {
        UIWidget rootWidget = goRootWidget.GetComponent<UIWidget>();
        CurrencyIcon iconRoot = goIconRoot.GetComponent<CurrencyIcon>();

        if (rootWidget == null || iconRoot == null)
            return;

        CurrencyRef c =  Env.play.reference.Get<CurrencyRef>(iconRoot.currencyId);
        if (c == null)
            return;

        string title = c.lid;

        if (string.IsNullOrEmpty(title))
            return;

        HintForUIElement.ShowHint(rootWidget, title);
    }

#endregion ----- Event handlers ------------

#region ------- Work methods -----------

    private void UpdateCurrencies()
    {
        InitCurrencies();
        foreach(KeyValuePair<string, LabelLocalization> kvp in _currencyToLabel)
        {
            UpdateCurrencyLabel(kvp.Key, kvp.Value);
        }
    }

    /// <summary>
    /// Skipped until the GameServicesStarted flag is set, so before then each counter keeps its
    /// prior text.
    /// </summary>
    private void UpdateCurrencyLabel(string currencyId, LabelLocalization label)
    {
        if (!Env.flags.Has(EnvFlags.GameServicesStarted))
            return;

        long amount = Env.play.rules.GetCurrencyRules().GetCurrencyAmount(currencyId);
        UpdateCurrencyLabel(currencyId, label, amount);
    }

    private void UpdateCurrencyLabel(string currency, LabelLocalization label, long amount)
    {
        // The counter animates to the amount, formatted by UIUtil.ToShortString.
        UIAnimationPresets.SetCountAndAnimate(label, amount, f => UIUtil.ToShortString((long) f));

        //updating vault progress bar
        if (currency == Env.play.rules.GetCurrencyRules().GetVaultCurrency())
        {
            // The fill is amount divided by maxVaultForSupply, e.g. 500 of 2000 gives 0.25. The
            // max label animates to that cap.
            UIAnimationPresets.SetValueAndAnimate(ThirdCurrencyBar, amount/(float)Env.supplyCollector.maxVaultForSupply, 0.3f, 1f);
            UIAnimationPresets.SetCountAndAnimate(ThirdCurrencyMaxLabel, (float)Env.supplyCollector.maxVaultForSupply, 0.3f, 1f, f => UIUtil.ToShortString((long) f));
        }
    }

    /// <summary>
    /// Without started game services the label shows level -1 and the bar sits at half.
    /// </summary>
    private void UpdateExp()
    {
        int level = -1;
        float levelProgress = 0.5f; //magic value in case of no reward server data
        if (Env.flags.Has(EnvFlags.GameServicesStarted))
        {
            level = Env.play.rules.GetPlayerLevel();
            levelProgress = Env.play.GetLevelProgress();
        }

        ExpProgressBar.value = levelProgress;
        LvlLabel.nonLocalizedText = Localization.Strings.GetStringFormat("LID_PLAYER_LEVEL", level);
    }

    private void UpdateEnergy()
    {
        if (Env.flags.Has(EnvFlags.GameServicesStarted))
        {
            UpdateEnergy(Env.play.rules.GetEnergy());
        }
    }

    /// <summary>
    /// Only the full case writes the label. Below max, the text comes from EnergyTimer updates via
    /// OnEnergyRestoreTimeRemaining.
    /// </summary>
    private void UpdateEnergy(int amount)
    {
        bool energyFull = amount >= Env.play.rules.GetMaxEnergy();
        if (energyFull)
        {
            EnergyTimer.Label.nonLocalizedText = Localization.Strings.GetString("LID_FULL");
        }
    }

    /// <summary>
    /// Bars are swapped only when the active one disagrees with the bonus flag. With the bonus on
    /// and EnergyBar3 active, EnergyBar3 is hidden and EnergyBar6 is shown.
    /// </summary>
    private void CheckMaxEnergyBonus()
    {
        bool isMaxEnergyBonus = Env.play.rules.IsMaxEnergyBonus();
        if ((isMaxEnergyBonus && EnergyBar3.activeSelf) || (!isMaxEnergyBonus && EnergyBar6.activeSelf))
        {
            EnergyBar3.SetActive(!isMaxEnergyBonus);
            EnergyBar6.SetActive(isMaxEnergyBonus);
        }
    }

    public void SetHelpShiftNotification(int notificationsCount)
    {
        UpdateHSBadge(notificationsCount);
    }

    /// <summary>
    /// Acts only when the wanted state differs from autoPlay.IsPlaying(), e.g. animate is true
    /// while not playing. Animating hides the BG child, shows Effect and plays its shader animator.
    /// Stopping swaps the two children back and stops autoPlay.
    /// </summary>
    private void AnimateBankButton(bool animate)
    {
        UIAnimationAutoPlay autoPlay = BankButton.GetComponent<UIAnimationAutoPlay>();
        bool needToChangeState = animate ^ autoPlay.IsPlaying();
        if (needToChangeState)
        {
            Transform bgTransform = BankButton.transform.FindChild("BG");
            bgTransform.gameObject.SetActive(!animate);

            Transform effectTransform = BankButton.transform.FindChild("Effect");
            effectTransform.gameObject.SetActive(animate);
            
            if (animate)
            {
                UITexture effectTexture = effectTransform.GetComponent<UITexture>();
                
                UIAnimationUITextureShaderFloat[] shaderFloatAnimators = effectTransform.GetComponentsInChildren<UIAnimationUITextureShaderFloat>(true);
                // Passing true lets GetComponentsInChildren also find an animator on an inactive
                // object. So the material and animator are built on the first highlight and reused
                // after that.
                UIAnimationUITextureShaderFloat shaderAnimator = (shaderFloatAnimators == null || shaderFloatAnimators.Length <= 0) ? null : shaderFloatAnimators[0];
                
                if (shaderAnimator == null)
                {
                    Shader shader = Shader.Find(@"CK3/UI/StoreIconBlink");
                    Material effectMaterial = new Material(shader);
                    effectMaterial.SetColor("_EffectColor", new Color32(254, 197, 2, 255));

                    float timeCycle = 5f;

                    Dictionary<string, float> parameters = new Dictionary<string, float>
                    {
                        { "_Strength", 1.6f },
                        { "_TimeDelayX", 1f },
                        { "_TimeDelayY", 0f },
                        { "_TimeShift", 0f },
                        { "_TotalDuration", 4f },
                        { "_Duration", 1f },
                        { "_Speed", 1f },
                        { "TimeCycle", timeCycle }
                    };

                    foreach(KeyValuePair<string, float> param in parameters)
                    {
                        effectMaterial.SetFloat(param.Key, param.Value);
                    }

                    effectTexture.material = effectMaterial;

                    if (timeCycle > 0)
                    {
                        // The added animator loops the material's _RealTime from 0 to 8 over each
                        // timeCycle, ignoring time scale.
                        shaderAnimator = effectTexture.gameObject.AddComponent<UIAnimationUITextureShaderFloat>();
                        shaderAnimator.looped = true;
                        shaderAnimator.ignoreTimeScale = true;
                        shaderAnimator.parameter = "_RealTime";
                        shaderAnimator.from = 0;
                        shaderAnimator.to = 8;
                        shaderAnimator.duration = timeCycle;
                    }
                }
                shaderAnimator.Play();

                autoPlay.Play();
            }
            else
            {
                autoPlay.Stop();
            }
        }
    }

    /// <summary>
    /// The highlight is off when the bank is locked or Env.Online is false. Otherwise the Get More
    /// offer is tested first, and the Watch Video offer only if that gave no highlight.
    /// </summary>
    private void UpdateBankButtonAnimation()
    {
        if (BankButton.IsLocked() || !Env.Online)
        {
            AnimateBankButton(false);
            return;
        }

        string freeAdvertiseMsg = string.Empty;//not used

        bool watchVideoButtonEnabled = RefUtils.GetBool(Env.play.reference, "watch_video_button_enabled");
        bool getMoreButtonEnabled = RefUtils.GetBool(Env.play.reference, "get_more_button_enabled");

        bool anim = false;

        if (getMoreButtonEnabled)
        {
            anim = Env.rewardEvents.TestFreeAdvertise(Services.FreeAdvertise.Source.GetMore, out freeAdvertiseMsg);
        }

        if (!anim && watchVideoButtonEnabled)
        {
            try
            {
                // A video source is up in two cases: videoAds has videos while doMobVideo is
                // disabled, or doMobVideo is enabled and has videos. Any exception in these checks
                // is swallowed, which leaves anim false.
                bool watchVideoSourceUp = ((Env.videoAds.IsVideosAvailable() && !Env.doMobVideo.IsEnabled()) ||
                                           (Env.doMobVideo.IsEnabled() && Env.doMobVideo.IsVideosAvailable));

                if (watchVideoSourceUp)
                {
                    anim = Env.rewardEvents.TestFreeAdvertise(Services.FreeAdvertise.Source.WatchVideo, out freeAdvertiseMsg);
                }
            }
            catch (Exception) {}
        }

        AnimateBankButton(anim);
    }

    private void UpdateHSBadge()
    {
        UpdateHSBadge(-1);
    }
    
    /// <summary>
    /// A negative count means Env.helpShift.NotificationsCount is read instead. A pending
    /// what's-new badge adds 1, so 2 notifications plus a pending badge show 3. The widgets change
    /// only when the total differs from the last one.
    /// </summary>
    private void UpdateHSBadge(int notificationCount)
    {
        bool pendingWhatsNewBadge = Env.play.IsWhatsNewHasBadge();
        int current = ((notificationCount >= 0 ? notificationCount : Env.helpShift.NotificationsCount) + (pendingWhatsNewBadge ? 1 : 0));
        if (_settingsHaveUnreadedMessages != current)
        {
            _settingsHaveUnreadedMessages = current;
            HelpShiftBadge.SetActive(_settingsHaveUnreadedMessages > 0);
            HelpShiftBadgeLabel.nonLocalizedText = _settingsHaveUnreadedMessages.ToString();
        }
    }

    private void Update()
    {
        // On the DoRarely schedule with argument 60, re-checks the badge, the bank highlight and
        // the energy bar variant.
        if (_hsDoRarely.DoEvery(60))
        {
            UpdateHSBadge();
            UpdateBankButtonAnimation();
            CheckMaxEnergyBonus();
        }
    }

#endregion --------- Work methods ------------

    /// <summary>
    /// Settings switches straight to SettingsScreen, without the back-button checks.
    /// </summary>
    public void OnSettingsTapped()
    {
        ScreensManager.Instance.SwitchTo<SettingsScreen>();
    }
}

}
