/*
 * Shows a subscription offer. Create loads the dialog prefab, records an analytics event, calls
 * Init and then FillInfo. FillInfo looks up the subscription for the given IAP, sets the title,
 * adds one plate per benefit and binds the period plates to the subscriptions of the same group.
 * Each period plate gets OnSelect as its callback, which refreshes the purchase button for that
 * IAP and remembers it for Purchase.
 */
using System.Collections.Generic;
using Analytics;
using UnityEngine;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3
{
	public class SubscriptionInfoDialog : ModalDialogContent
	{
		const string RESOURCE_PATH = "GUI/Menu/Prefabs/SubscriptionInfoDialog";

		public UIScrollView benefitsScrollView;
		public GameObject benefitPlate;
		public Transform benefitPlatesParent;
		public LabelLocalization titleLabel;
		public List<SubscriptionPeriodPlate> periodPlates;

		public GameObject purchaseButton;
		public LabelLocalization purchaseLabel1;
		public LabelLocalization purchaseLabel2;
		public LabelLocalization purchasedLabel;

		/// <summary>
		/// Holds the IAP last passed to UpdatePurchaseButton; Purchase does nothing while it is
		/// null.
		/// </summary>
		IAPRef _selectedIAPRef;

		public static SubscriptionInfoDialog Create(IAPRef iap, 
													bool trySelectActive)
		{
			SubscriptionInfoDialog dialog = ModalDialog.CreateFrom(RESOURCE_PATH) as SubscriptionInfoDialog;

			Env.gameAnalytics.IAP_ADD_SUBSCRIPTION(default(Analytics.IAPContext));

			dialog.Init();

			dialog.FillInfo(iap, trySelectActive);

			return dialog;
		}

		public void FillInfo(IAPRef iap, bool trySelectActive)
		{
			var mainSub = Env.play.reference.Get<SubscriptionRef>(iap.Get_store_item_id());
			
			titleLabel.nonLocalizedText = Zenmetor.Localization.Strings.GetString(iap.lid_iap_name);
			FillBenefits(mainSub);
			FillPeriods(mainSub, trySelectActive);
		}

		void FillBenefits(SubscriptionRef mainSub)
		{
			// Each benefit gets a clone of the template plate; plates already under the parent are
			// left in place, so another FillInfo call adds to them.
			foreach (var benefit in mainSub.benefits)
			{
				var benefitPlate = Utils.Instantiate(this.benefitPlate);
				
				benefitPlate.SetActive(true);
				var label = benefitPlate.GetComponentInChildren<LabelLocalization>();
				benefitPlate.PlaceUnder(benefitPlatesParent);
				label.nonLocalizedText = Zenmetor.Localization.Strings.GetString(benefit.lid_bank);
				benefitPlate.transform.localPosition = Vector3.zero;
			}

			if(benefitsScrollView != null)
			{
				benefitsScrollView.ResetPosition();
			}
		}

		void FillPeriods(SubscriptionRef mainSubscriptionRef, bool trySelectActive)
		{
			var subscriptions = Env.play.GetSubscriptionsGroup(mainSubscriptionRef.group_index);

			SubscriptionPeriodPlate selectedPlate = null;
			var found = false;

			// Only as many plates as both lists allow are bound. For example, 3 plates and 2
			// subscriptions bind plates 0 and 1, and the loop below hides plate 2.
			for (var i = 0; i < Mathf.Min(periodPlates.Count, subscriptions.Count); i++)
			{	
				var isMain = mainSubscriptionRef.id == subscriptions[i].id;
				var iap = subscriptions[i].iap_ref;

				periodPlates[i].Init(subscriptions[i], iap, OnSelect);

				// Selection rule: once an active subscription is found (only when trySelectActive
				// is set), later plates are ignored; until then the plate of the main subscription
				// is chosen. With subscriptions A, B and C, main B and only C active, B is picked
				// at i=1 and replaced by C at i=2, so an active period wins over the main one.
				if(!found)
				{
					if(trySelectActive)
					{
						found = Env.play.IsSubscriptionActive(subscriptions[i]);

						if(found)
						{
							selectedPlate = periodPlates[i];
						}
					}
				}
				
				if(!found)
				{
					if(isMain)
					{
						selectedPlate = periodPlates[i];
					}
				}
			}

			if(subscriptions.Count < periodPlates.Count)
			{
				for (var i = subscriptions.Count; i < periodPlates.Count; i++)
				{
					periodPlates[i].gameObject.SetActive(false);
				}
			}			

			if(selectedPlate != null)
			{
				selectedPlate.Select();
			}
		}

		void UpdatePurchaseButton(IAPRef iap)
		{
			_selectedIAPRef = iap;
			var subscriptions = Env.play.rules.gameState.subscriptions;
			// purchased is true when the IAP's product id is not among the owned subscriptions in
			// the game state, which shows the purchase button; an owned IAP shows purchasedLabel
			// instead, and a null IAP hides both.
			var purchased = iap != null && subscriptions.Find(s => s.productId == iap.product_id) == null;
			
			purchaseButton.SetActive(purchased);
			purchasedLabel.gameObject.SetActive(iap != null && !purchased);

			if(!purchased)
			{
				return;
			}

			// The first line reads subscribe when no subscription is owned at all and upgrade
			// otherwise; the second line shows the store price.
			purchaseLabel1.nonLocalizedText = Env.play.rules.gameState.subscriptions.Count == 0 ? Zenmetor.Localization.Strings.GetString("LID_SUBSCRIBE_FOR") : Zenmetor.Localization.Strings.GetString("LID_UPGRADE_FOR");
			purchaseLabel2.nonLocalizedText = Env.iaps.GetPriceOfIAP(iap);
		}

		void OnSelect(IAPRef iap)
		{
			for (var i = 0; i < periodPlates.Count; i++)
			{
				periodPlates[i].SetState(SubscriptionPeriodPlate.State.AVAILABLE);
			}

			UpdatePurchaseButton(iap);
		}

		public void Purchase()
		{
			if(_selectedIAPRef == null)
			{
				return;
			}

			DialogWait.ShowModal();

			// The completion callback reads _selectedIAPRef when it runs, refreshes the button
			// from the game state, and then hides the wait overlay shown above.
			Env.play.PurchaseIAP(_selectedIAPRef, false, null, () =>
			{
				UpdatePurchaseButton(_selectedIAPRef);
				DialogWait.HideModal();
			});
		}

		void Start()
		{
		}

		void OnDestroy()
		{
		}
	}
}
