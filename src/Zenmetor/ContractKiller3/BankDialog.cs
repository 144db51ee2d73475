/*
 * Runs the modal bank screen. It lists purchasable store offers as plates split between a normal
 * tab and a subscriptions tab, shows soft and hard currency totals, and offers video and
 * more-credits buttons. Create instantiates the prefab and calls Init. It then fills the plates at
 * once if validated store products exist; otherwise it starts store setup and fills from that
 * setup's success callback. Fill rebuilds both plate lists, and UpdatePage moves the selected
 * tab's plates into the grid while parking the rest under the scroll view. Messenger subscriptions
 * and the connection handler are added in Start and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Analytics;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.Crittercism;
using Zenmetor.IAP;
using Zenmetor.Platform;
using Zenmetor.UIAnimation;
using NGUIControlsLibrary;
using Services;
using UnityEngine;


namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// Implements three messenger subscriber interfaces: their handlers refresh the currency
	/// labels, rebuild the plates after a purchase, and refresh the promotion buttons.
	/// </summary>
	public class BankDialog : ModalDialogContent,
		CurrencyAmountChangedMessage.ISubscriber,
		MessageIAPPurchaised.ISubscriber,
		MessageRewardEventsChanged.ISubscriber
	{
		/// <summary>
		/// Selects which plate list UpdatePage shows in the grid. Fill falls back to NormalMode
		/// when no subscription plates were built.
		/// </summary>
		public enum BankPageType
		{
			NormalMode,
			SubscriptionsMode
		}

		private const string RESOURCE_PATH = "GUI/Common/Prefabs/BankDialog";

		public LabelLocalization SoftCurrencyLabel;
		public LabelLocalization HardCurrencyLabel;
		public UIWidget Background;
		public UIGrid Grid;
		public UIScrollView ScrollView;
		public ProgressDotsControl DotsControl;
		public int DotsAmount;
		public UIButton WatchVideoButton;
		public UIButton GetMoreButton;
		public GameObject LoadPart;
		public GameObject RetryPart;
		public GameObject PrefetchVideoIndicator; 
		public GameObject subsSwitchGO;

        public TabControl tabControl;

		private bool _watchVideoEnabled = true;
		/// <summary>
		/// Start forces this to false, which keeps GetMoreButton hidden and stops
		/// UpdateButtonsActivity from changing its enabled state.
		/// </summary>
		private bool _getMoreEnabled = true;

		private BankPageType _selectedPageType;
		/// <summary>
		/// Plates that Fill builds for each tab. An IAP listed in both tab categories gets one
		/// plate in each list, and Fill destroys and clears both lists before rebuilding.
		/// </summary>
		private readonly List<GameObject> _bankNormalPlates = new List<GameObject>();
		private readonly List<GameObject> _bankSubsPlates = new List<GameObject>();

		/// <summary>
		/// Set when UpdatePage runs while the dialog is inactive in the hierarchy, so that OnEnable
		/// performs the scroll reset later instead.
		/// </summary>
		bool _needResetScrollViewPosition;
		private bool _waitNewVideos;
		private float _timeFromLastVideoUpdate;

		DoRarely _freeAdvertiseRarely = new DoRarely();
		/// <summary>
		/// Maps each promotion source to its button. It is filled in Awake and walked by
		/// UpdateFreeAdvertiseButtons, which expects a FreeAdvertiseButton component on every
		/// mapped button.
		/// </summary>
		private Dictionary<FreeAdvertise.Source, UIButton> _promoteButtons = new Dictionary<FreeAdvertise.Source, UIButton>();
		DoRarely _timerDo = new DoRarely();


		public override bool IsScaleAnimationEnabled()
		{
			return false;
		}

		/// <summary>
		/// Records the add-currency click, builds the dialog from the prefab at RESOURCE_PATH and
		/// starts filling it. The prefab must carry a BankDialog component, because the cast result
		/// is used without a null check.
		/// </summary>
		public static BankDialog Create()
		{
       		Env.gameAnalytics.IAPS__ADD_CURRENCY_BTN_CLICKED(default(IAPContext));
			var dlg = ModalDialog.CreateFrom(RESOURCE_PATH) as BankDialog;
			dlg.Init();
			dlg.OnTryValidateIAPs();

			return dlg;
		}

		/// <summary>
		/// Creates DotsAmount progress dots but keeps them hidden until Fill shows them. Also
		/// records the store milestone and stores the current real time.
		/// </summary>
		public override void Init()
		{
			base.Init();
			Env.gameAnalytics.NAV__NAVIGATION("bank");

			DotsControl.Create(DotsAmount);
			DotsControl.gameObject.SetActive(false);

			Env.upsight.RecordMilestone(UpsightClient.Milestone.STORE);
			
			_timeFromLastVideoUpdate = Env.realTime.SinceStartup;
        }

		public void OnRewardEventsChanged()
		{
			UpdateFreeAdvertiseButtons();
		}

		/// <summary>
		/// Fills straight away when the store already reports at least one validated product.
		/// Otherwise it shows the loading part and asks the store to start: success fills the
		/// plates, and failure swaps the loading part for the retry part.
		/// </summary>
		public void OnTryValidateIAPs()
		{
			if (Env.iaps.IAP.GetValidatedProducts() != null && 0 < Env.iaps.IAP.GetValidatedProductsCount())
			{
				Fill();
			}
			else
			{
				LoadPart.SetActive(true);
				RetryPart.SetActive(false);
				Action onSuccess = () =>
				{
					// Unity's overloaded null comparison makes this false once the dialog object
					// is destroyed, so a late store callback does not touch destroyed widgets.
					if (this != null)
					{
						Fill();
					}
				};
				Action onFailure = () =>
				{
					if (this != null)
					{
						LoadPart.SetActive(false);
						RetryPart.SetActive(true);
					}
				};

				Env.iaps.BeginIAPs(onSuccess, onFailure);
			}
		}

		/// <summary>
		/// Only the soft and hard currency ids update a label; any other currency id just refreshes
		/// the buttons.
		/// </summary>
		public void OnCurrencyAmountChanged(string currency, long amount)
		{
			if (currency == Env.play.rules.GetCurrencyRules().GetSCCurrency().id)
			{
				UpdateSC(amount);
			}
			else if (currency == Env.play.rules.GetCurrencyRules().GetHCCurrency().id)
			{
				UpdateHC(amount);
			}

			UpdateButtonsActivity();
		}

		/// <summary>
		/// Rebuilds every plate after a purchase, which reapplies the donator and subscription
		/// visibility rules in Fill.
		/// </summary>
		public void OnIAPPurchaised()
		{
			Fill();
		}

		/// <summary>
		/// Logs navigation to the origin returned by Calculator.GetOriginNavigation and reports the
		/// bank closing, then destroys the dialog.
		/// </summary>
		public void OnClosePressed()
		{
			Env.gameAnalytics.NAV__NAVIGATION(Calculator.GetOriginNavigation());
			Env.playhaven.BankClose();
			Destroy();
		}

		public void OnWhatchVideoTapped()
		{
			AAds_Wrapper.Instance.showDirectFreeVideos();
		}

		public void OnGetMoreTapped()
		{
            Env.isOfferWallOpened = true;

			AAds_Wrapper.Instance.LaunchFreeCredits();
		}

		/// <summary>
		/// Moves the page dots to match the horizontal scroll bar value, which NGUI keeps between 0
		/// and 1.
		/// </summary>
		public void OnScrollValueChange()
		{
			DotsControl.UpdateForProgress(ScrollView.horizontalScrollBar.value);
		}

		private void OnConnectionStatusChanged(Networking.InternetConnectionStatus unused)
		{
			UpdateButtonsActivity();
		}

		public void OnSelectNormalMode()
		{
			_selectedPageType = BankPageType.NormalMode;
			UpdatePage();
		}

		public void OnSelectSubscriptionMode()
		{
			_selectedPageType = BankPageType.SubscriptionsMode;
			UpdatePage();
		}
		
		/// <summary>
		/// Awake runs before Start and Update, so the button map is complete before either reads
		/// it. A second Add with the same key would throw, so the map is filled only here.
		/// </summary>
		private void Awake()
		{
			_promoteButtons.Add(FreeAdvertise.Source.GetMore, GetMoreButton);
			_promoteButtons.Add(FreeAdvertise.Source.WatchVideo, WatchVideoButton);
		}

		private void Start()
		{
			CurrencyRef sCCurrency = Env.play.rules.GetCurrencyRules().GetSCCurrency();
			CurrencyRef hCCurrency = Env.play.rules.GetCurrencyRules().GetHCCurrency();
			UpdateSC(Env.play.rules.GetCurrencyRules().GetCurrencyAmount(sCCurrency.id));
			UpdateHC(Env.play.rules.GetCurrencyRules().GetCurrencyAmount(hCCurrency.id));
			GameMessenger.Get<CurrencyAmountChangedMessage>().Subscribe(this);
			GameMessenger.Get<MessageIAPPurchaised>().Subscribe(this);
			GameMessenger.Get<MessageRewardEventsChanged>().Subscribe(this);

			// The video button starts visible only when a video ad is already preloaded;
			// UpdateButtonsActivity below also requires the device to be online.
			_watchVideoEnabled = AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads");
			_getMoreEnabled = false;

			WatchVideoButton.gameObject.SetActive(_watchVideoEnabled);
			GetMoreButton.gameObject.SetActive(_getMoreEnabled);
			UpdateButtonsActivity();
			// Unhooked in OnDestroy so that the static event does not keep calling into a
			// destroyed dialog.
			Networking.onConnectionStatusChanged += this.OnConnectionStatusChanged;
			Env.playhaven.BankLaunch();
			UpdateFreeAdvertiseButtons();
		}

		private void OnDestroy()
		{
			GameMessenger.UnsubscribeFromAll(this);
			Networking.onConnectionStatusChanged -= this.OnConnectionStatusChanged;
		}

		/// <summary>
		/// Runs each frame; the promotion refresh decides its own timing. The global close and
		/// refresh flags are cleared after handling, so each request is served once.
		/// </summary>
		private void Update()
		{
			UpdateFreeAdvertiseButtons();

			if (_waitNewVideos && _timerDo.DoEvery(5.0f))
				UpdateButtonsActivity();

            if (Env.closeBank == true)
            {
                OnClosePressed(); 
                Env.closeBank = false;
            }

            if (Env.refreshBank == true) 
            {
                // A refresh request rebuilds all plates from the current store data.
                Fill(); 
                Env.refreshBank = false;
            }

			UpdateButtonsActivity();
		}

		/// <summary>
		/// Applies a scroll reset that UpdatePage deferred while the dialog was inactive.
		/// </summary>
		private void OnEnable()
		{
			if (_needResetScrollViewPosition)
			{
				ScrollView.ResetPosition();
				_needResetScrollViewPosition = false;
			}
		}

		/// <summary>
		/// Offers that carry a reward first show a before-buy dialog. Confirming it starts the
		/// purchase, and a successful purchase shows the after-buy dialog with the same reward; the
		/// dialog's second callback does nothing. Offers without a reward are bought directly with
		/// no completion callback.
		/// </summary>
		private void OnPurchasePressed(IAPRef iapRef, string price, bool containsReward)
		{
			if (containsReward)
			{
				IAPRewardRef iapRewardRef = Env.play.rules.GetIAPRewardRef(iapRef);
				IAPPurchaseRewardDialog.Create(IAPPurchaseRewardDialog.Type.BeforeBuy, iapRef, iapRewardRef, price, delegate
					{
						Env.play.PurchaseIAP(iapRef, false, delegate
							{
								OnIAPPurchaseSucceeded(iapRef, iapRewardRef);
							});
					}, delegate
					{
					});

				return;
			}

			Env.play.PurchaseIAP(iapRef, false, null);
		}

		private void OnIAPPurchaseSucceeded(IAPRef iap, IAPRewardRef rewardRef)
		{
			IAPPurchaseRewardDialog.Create(IAPPurchaseRewardDialog.Type.AfterBuy, iap, rewardRef, string.Empty, delegate { }, delegate { });
		}

		/// <summary>
		/// Update calls this every frame, but the body runs only when
		/// _freeAdvertiseRarely.DoEvery(30f) returns true. Each mapped button that is both active
		/// and enabled asks the reward events whether a promotion applies to its source and shows
		/// the returned text. Inactive or disabled buttons get their promotion cleared.
		/// </summary>
		private void UpdateFreeAdvertiseButtons()
		{
			if (_freeAdvertiseRarely.DoEvery(30f))
			{
				var descriptionString = string.Empty;

				foreach (var key in _promoteButtons.Keys)
				{
					var button = _promoteButtons[key];
					var buttonIsActive = button.gameObject.activeSelf && button.isEnabled;

					var promoteButton = button.GetComponent<FreeAdvertiseButton>();

					if (buttonIsActive)
					{
						var eventIsActual = Env.rewardEvents.TestFreeAdvertise(key, out descriptionString);
						promoteButton.Activate(eventIsActual, descriptionString, true);
					}
					else
					{
						promoteButton.Deactivate();
					}
				}
			}
		}


		/// <summary>
		/// Rebuilds both tabs from scratch. Old plates are destroyed, then each platform IAP that
		/// the store validated and that passes the visibility rules gets one plate per matching tab
		/// category. Afterwards, the subscriptions switch is shown only if a subscription-tab plate
		/// exists, the tab control is synced to the selected page, and UpdatePage lays out the
		/// grid.
		/// </summary>
		private void Fill()
		{
			DotsControl.gameObject.SetActive(true);

			LoadPart.SetActive(false);
			RetryPart.SetActive(false);

			// The build property check picks between the two platform types, so only IAP refs for
			// that platform are listed.
			var bankIAPs = RefUtils.FindAllIAPRefsByPlatform(Env.play.reference, !AJavaTools.Properties.IsBuildAmazon() ? PlatformType.PLATFORM_IOS : PlatformType.PLATFORM_ANDROID_AMAZON);
			// Plates are created in this sorted order.
			bankIAPs.Sort(Env.play.CompareIAPsByItemOrder);
			var validatedProducts = Env.iaps.IAP.GetValidatedProducts();


			// A player with any past purchase counts as a donator, which hides IAPs flagged
			// hidden_if_donator below.
			var isDonator = Env.play.rules.gameState.PlayerData.IAPsPurchased > 0;

		    var bankMainTabID = RefUtils.GetString(Env.play.reference, "bank_main_iap_page_category_id");
			var bankSubsTabID = RefUtils.GetString(Env.play.reference, "bank_subs_iap_page_category_id");

			//Plates
			UnityExtensions.DestroyChildren(Grid.transform);

			for (int i = _bankNormalPlates.Count - 1; i >= 0; --i)
            {
                Destroy(_bankNormalPlates[i]);
            }

			_bankNormalPlates.Clear();

			//Plates
			for (int i = _bankSubsPlates.Count - 1; i >= 0; --i)
            {
                Destroy(_bankSubsPlates[i]);
            }

			_bankSubsPlates.Clear();


			var hc = Env.play.rules.GetCurrencyRules().GetHCCurrency();

			foreach (var iap in bankIAPs)
			{
				var productId = iap.Get_product_id();

				// IAP refs with no matching validated store product are skipped, so those products
				// never get a plate.
				var iosIapProduct = validatedProducts.FirstOrDefault(p => productId == p.productIdentifier);

				if (iosIapProduct == null)
				{
					continue;
				}

				var storeItemRef = Env.play.reference.Get<StoreItemRef>(iap.Get_store_item_id());
				var isSubscriptionItem = Env.play.rules.IsSubscription(iap);
				var subscriptionActive = isSubscriptionItem && Env.play.IsSubscriptionGroupActive(storeItemRef as SubscriptionRef);
				
                // An IAP whose subscription group is active is listed even when it is marked
                // hidden or hidden for donators.
                if (!subscriptionActive)
                {
                    if (isDonator && iap.Get_hidden_if_donator() == true)
					{
						continue;
					}
					if (storeItemRef.Get_hidden() == true)
					{
						continue;
					}
                }

				var visibleCategories = iap.visible_categories;
				// IAPs without visible categories cannot land in either tab and are skipped.
				if (visibleCategories == null || visibleCategories.Count == 0)
					continue;


				GameObject plate = null;
				// Each category equal to the main or subscriptions tab id creates its own plate. A
				// plate goes under the grid if its tab is selected; otherwise it goes under the
				// scroll view, and UpdatePage later deactivates it.
				for (int j = 0; j < visibleCategories.Count; j++)
				{
					var inMainTab = visibleCategories[j] == bankMainTabID;
					var inSubsTab = visibleCategories[j] == bankSubsTabID;

					if (!inMainTab && !inSubsTab)
						continue;

					if (isSubscriptionItem)
					{
						plate = Utils.LoadAndInstantiate("GUI/Common/Prefabs/BankSubscriptionPlate");
						BankSubscriptionPlate bankPlate = plate.GetComponent<BankSubscriptionPlate>();
						bankPlate.Init(iosIapProduct, iap, inSubsTab);
					}
					else
					{
						plate = Utils.LoadAndInstantiate("GUI/Common/Prefabs/BankPlate");
						BankPlate bankPlate = plate.GetComponent<BankPlate>();

                        // One product id, compared literally, passes true as the third Init
                        // argument; every other product passes false.
                        if(productId.Equals("com.zenmetor.contractkiller3.gold_pack_1_free") == true)
                        {
							bankPlate.Init(iosIapProduct, iap, true, new Action<IAPRef, string, bool>(OnPurchasePressed));
						}else
                        {
							bankPlate.Init(iosIapProduct, iap, false, new Action<IAPRef, string, bool>(OnPurchasePressed));
                        }
           			}


					if (inMainTab)
					{
						_bankNormalPlates.Add(plate);
						Utils.PlaceUnderAndApplyLayer(plate, _selectedPageType == BankPageType.NormalMode ? Grid.transform : ScrollView.transform);
					}
					else if (inSubsTab)
					{
						_bankSubsPlates.Add(plate);
						Utils.PlaceUnderAndApplyLayer(plate, _selectedPageType == BankPageType.SubscriptionsMode ? Grid.transform : ScrollView.transform);
					}
				}

				// plate holds the last plate made for this IAP. It stays null when no category
				// matched, and then nothing is wired to the scroll view.
				if (plate != null)
				{
					plate.GetComponent<UIDragScrollView>().scrollView = ScrollView;
				}
			}

			subsSwitchGO.SetActive(_bankSubsPlates.Count > 0);

			// With no subscription plates the switch is hidden, so the selection is forced back to
			// the normal tab.
			if (_bankSubsPlates.Count == 0)
			{
				_selectedPageType = BankPageType.NormalMode;
			}
			
			// Items[0] stands for the normal tab and Items[1] for the subscriptions tab.
			tabControl.SelectItem(_selectedPageType == BankPageType.NormalMode ? tabControl.Items[0] : tabControl.Items[1], false);
			UpdatePage();
        }

		/// <summary>
		/// Shows the selected tab's plates under the grid and hides the others under the scroll
		/// view. A plate is touched only when its active state differs from the target, so repeated
		/// calls leave plates that are already in place alone. Example: switching to
		/// SubscriptionsMode deactivates each normal plate and moves it under the scroll view, then
		/// activates each subscription plate and moves it under the grid.
		/// </summary>
		private void UpdatePage()
		{
			for (var i = 0; i < _bankNormalPlates.Count; i++)
			{
				var show = _selectedPageType == BankPageType.NormalMode;

				if (_bankNormalPlates[i].activeSelf != show)
				{
					_bankNormalPlates[i].SetActive(show);
					Utils.PlaceUnderAndApplyLayer(_bankNormalPlates[i], !show ? ScrollView.transform : Grid.transform);
				}
			}

			for (var i = 0; i < _bankSubsPlates.Count; i++)
			{
				var show = _selectedPageType == BankPageType.SubscriptionsMode;

				if (_bankSubsPlates[i].activeSelf != show)
				{
					_bankSubsPlates[i].SetActive(show);
					Utils.PlaceUnderAndApplyLayer(_bankSubsPlates[i], !show ? ScrollView.transform : Grid.transform);
				}
			}

			// Lays out whatever plates now sit under the grid.
			Grid.Reposition();

			if (gameObject.activeInHierarchy)
			{
				ScrollView.ResetPosition();
			}
			else
			{
				_needResetScrollViewPosition = true;
			}
		}

		/// <summary>
		/// The video button is shown only while online with a preloaded video ad. The more-credits
		/// button is only enabled or disabled here, never shown or hidden, and only when
		/// _getMoreEnabled is set.
		/// </summary>
		private void UpdateButtonsActivity()
		{
			bool online = Env.Online;
			WatchVideoButton.gameObject.SetActive(online && AAds_Wrapper.Instance.IsVideoAdPreloaded("videoads"));
            if (_getMoreEnabled)
            {
                GetMoreButton.SetEnabled(online);
            }
		}

        /// <summary>
        /// True when the regular video ads have videos while Env.doMobVideo is off, or when
        /// Env.doMobVideo is on and has videos, or when the store-milestone billboard can be
        /// prepared. Any exception is logged as handled and counts as no videos.
        /// </summary>
        private static bool HasVideos()
        {
            try
            {
               return Env.videoAds.IsVideosAvailable() && !Env.doMobVideo.IsEnabled() ||
                        Env.doMobVideo.IsEnabled() && Env.doMobVideo.IsVideosAvailable ||
                        Env.upsight.CanPrepareBillboard(UpsightClient.Milestone.STORE);
            }
            catch(Exception exception)
            {   
                Zenmetor.Crittercism.Crittercism.LogHandledException(exception);
                return false;
            }
        }
		
		/// <summary>
		/// The label animates to the new amount only after game services have started; before that,
		/// the label is left as it is. Values are shown in UIUtil.ToShortString's short form.
		/// </summary>
		private void UpdateSC(long amount)
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UIAnimationPresets.SetCountAndAnimate(SoftCurrencyLabel, amount, f => UIUtil.ToShortString((long) f));
			}
		}

		/// <summary>
		/// Follows the same rule as UpdateSC, applied to the hard currency label.
		/// </summary>
		private void UpdateHC(long amount)
		{
			if (Env.flags.Has(EnvFlags.GameServicesStarted))
			{
				UIAnimationPresets.SetCountAndAnimate(HardCurrencyLabel, amount, f => UIUtil.ToShortString((long) f));
			}
		}
	}
}
