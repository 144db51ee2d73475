/*
 * Runs in-app purchasing for Android and Amazon builds. It subscribes to the store plugin's
 * events, validates the configured product ids through IAP, and drives each purchase as a timed
 * action sequence. BuyIAP adds a Transaction to activeTransactions; the store callbacks find it by
 * product id and set its state, and a trigger in the purchase sequence waits for that state before
 * calling the caller back. Every receipt is stored in Env.androidreceipt and sent to the game
 * server by one of three commands; the response either grants the item and confirms the receipt or
 * schedules a resend. BuyIAP and RestoreDurable need BeginIAPs to have reached OPENED first, and
 * Restart clears the runtime state and calls StartUp again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.AOps;
using Zenmetor.ContractKiller3.Game.Server;
using static Zenmetor.ContractKiller3.Game.Server.Cmd_IAPValidateGSS.Request.Parameters;
using static Zenmetor.ContractKiller3.Game.Server.Cmd_IAPValidateGVS.Request.Parameters;
using static Zenmetor.ContractKiller3.Game.Server.Cmd_validateIAP.Request.Parameters;
using Zenmetor.ContractKiller3.Model;
using Zenmetor.ContractKiller3.Refs;
using Zenmetor.IAP;
using Zenmetor.Plugins.AInAppPurchase;
using Zenmetor.Plugins.ASocial;
using Zenmetor.PlayHavenInterface;
using Zenmetor.Logging;
using ZenmetorUnity.Wrapper;
using Analytics;
using UnityEngine;

namespace Services
{
	/********************************
	 * This class is the main controller for In App Billiing.
	 * It handles communication to and from google play.
	 * 
	 * */
	
	public class IAPs : Service
	{
	    #region  variables
		/// <summary>
		/// Per-purchase record shared between the BuyIAP sequence, which polls its state, and the
		/// store callbacks, which set it.
		/// </summary>
		class Transaction
		{ 
			public enum State
			{
                PROCESSING,
				COMPLETE,
				CANCELED,
                FAILED
			}
			
			/// <summary>
			/// Starts as PROCESSING because that is the enum's first value. The BuyIAP trigger
			/// waits until it becomes COMPLETE, CANCELED or FAILED.
			/// </summary>
			public Transaction.State   state;
			public string			   productId;
			public string			   transactionId;
			/// <summary>
			/// Holds the Base64 receipt built by CreatePendingReceiptInfo when the store reports
			/// the purchase.
			/// </summary>
			public string			   result_receipt;
			/// <summary>
			/// Read by the FAILED branch of BuyIAP and passed, together with the message, to the
			/// caller's failure callback.
			/// </summary>
			public int 				   result_errorCode;
			public string 			   result_errorMessage;
		}
	
		public class Logger : LoggerSingleton<Logger>
		{
			public Logger()
			{
				SetLoggerName("GlobalLogger.IAPs");
			}
		}

		/// <summary>
		/// CLOSED until BeginIAPs sets OPENING; it becomes OPENED only after product validation
		/// succeeds. Store callbacks, except receipts from a GET_PURCHASES query, are ignored
		/// unless the state is OPENED.
		/// </summary>
		public enum IAPsState
		{
            CLOSED,
            OPENING,
            OPENED
		}
		
		/// <summary>
		/// ValidateProducts starts a new round only from NONE or FAILED, so a validation that is
		/// running or has succeeded is never repeated.
		/// </summary>
		enum IAPsValiding
		{
			NONE,
			STARTED,
			SUCCESSED,
			FAILED
		}
		
		/// <summary>
		/// Returned by GetIAPSaleState only when the validated store price differs from the
		/// configured default price.
		/// </summary>
		public class SaleState
		{
			public float salePrice;
		}

        public IAPsState            iapsState;
		IAPsValiding                validationState = IAPsValiding.NONE;
		/// <summary>
		/// Product ids for the current platform, rebuilt from reference data at the start of each
		/// validation round.
		/// </summary>
		List<string>				productsInConfig = new List<string>();
		List<Transaction>           activeTransactions = new List<Transaction>();
		/// <summary>
		/// Product ids whose receipt has been sent to the game server and not yet finalized.
		/// OnReceiptReceived checks this list so a repeated receipt is not sent again while a
		/// request is pending.
		/// </summary>
		List<string>                productsBeingValidatedOnServer = new List<string>();
		/// <summary>
		/// Pending resend timers from ProcessIAPResponse. Each one removes itself when it finishes,
		/// and Restart cancels the ones still waiting.
		/// </summary>
		List<WaitForSecondsOperation> waitActions = new List<WaitForSecondsOperation>();
		/// <summary>
		/// The running purchase sequence. It is terminated before a new purchase starts and by
		/// EndIAPs.
		/// </summary>
		GameAction					buyIAPOperationSequence = null;
		/// <summary>
		/// The running open sequence. It is terminated before BeginIAPs starts another one and by
		/// EndIAPs.
		/// </summary>
		GameAction					beginIAPsOperationSequence = null;
        Action						OnRestoreFinished = null;
		
		#endregion  variables
		
		#region TheListener
		
		/// <summary>
		/// IAP class
		/// This is the object that interacts with the inAppPlugin
		/// </summary>
		public IIAP IAP
		{
			get { return _iap; }
		}
		/// <summary>
		/// Static, so every IAPs instance and every Restart uses the same plugin object.
		/// </summary>
		static IIAP _iap = new IAPDummy();

        /// <summary>
        /// Confirms with the store the receipt that OnReceiptReceived stored for this sku, then
        /// drops it. Does nothing when no receipt is held. ProcessIAPResponse calls this once the
        /// server says to finalize.
        /// </summary>
        public void ConfirmAndroidReceipt(string sku)
        {
            ReceiptReceivedEventArgs receiptArgs = null; 
            Env.androidreceipt.TryGetValue(sku, out receiptArgs);
            if(receiptArgs != null)
            {
                ADebug.Log("DDD: ConfirmAndroidReceipt " + sku);                
                receiptArgs.Receipt.Confirm();
                Env.androidreceipt.Remove(sku);
            }
        }
		
		//************* In App Billing Event Listeners and Handlers below ***************
        public void OnReceiptReceived(object sender, ReceiptReceivedEventArgs e)
		{
            // The receipt is stored under its sku before any state check. An unconfirmed receipt
            // for the same sku is overwritten, so ConfirmAndroidReceipt always confirms the latest
            // one.
            Receipt receipt = e.Receipt;
            string sku = receipt.Sku;
            ItemType type = receipt.Type;
		
            if(Env.androidreceipt.ContainsKey(sku))
            {                
                ADebug.LogError("YC -- OnReceiptReceived contains not consumed sku " + sku);
                Env.androidreceipt[sku] = e;
            }
            else
            {                
                Env.androidreceipt.Add(sku, e);
            }

            // Receipts from a GET_PURCHASES query are processed in any state, so purchases the
            // store reports from that query reach validation even before OPENED. Other receipts
            // stop here until the service is OPENED.
            if (e.ResponseOrigin != ResponseOrigin.GET_PURCHASES && iapsState != IAPsState.OPENED)
			{
				return;
			}

			// ITEM_TYPE_INAPP is tested as a bit flag and DURABLE by equality. Any other type is
			// only logged.
			if((type & ItemType.ITEM_TYPE_INAPP) != 0 || type == ItemType.DURABLE)
			{
				// Completes the waiting BuyIAP transaction, if there is one. A receipt with no
				// matching transaction is still validated below.
				Transaction transaction = FindActiveTransactionForProduct(sku);
				if(transaction != null)
				{
					transaction.state = Transaction.State.COMPLETE;
                    transaction.result_receipt = CreatePendingReceiptInfo(receipt);
                    transaction.transactionId = receipt.Token;
				}
						
				// Skips the server request while an earlier request for this sku is still pending.
				if ( ! productsBeingValidatedOnServer.Contains(sku))
				{
					// Case-insensitive check on the sku. If the player's inventory already holds
					// the named body skin, the receipt is neither validated nor confirmed here.
					if(sku.ToLower().Contains("milla"))
					{
						if(Env.play.rules.gameState.Inventory.HasBodySkin("miladonna_player_body_skin"))
						{
							return;
						}
					}

				    // The original transaction id is passed as null, so the GVS route in
				    // ValidateOnServerAndGrantIAP always puts the receipt token in its payload.
				    ValidateOnServerAndGrantIAP(sku, null, receipt.Token, CreatePendingReceiptInfo(receipt), e);
				}		
			}
			else  
			{
				string message = $"Unexpected item type (sku={sku}, type={receipt.Type})";
				Debug.LogError(message);
			}				
		}
				
		/// <summary>
		/// Only marks the matching active transaction FAILED; the BuyIAP sequence then reports the
		/// failure. Events with no matching transaction, or arriving before OPENED, are dropped.
		/// </summary>
		public void OnPurchaseFailed(object sender, ReceiptReceivedEventArgs e)
		{
			if(iapsState != IAPsState.OPENED)
			{
				return;
			}
            
            Transaction transaction = FindActiveTransactionForProduct(e.Sku);
			if(transaction == null)
			{
				return;
			}

			transaction.state = Transaction.State.FAILED;
		}
		
		/// <summary>
		/// Like OnPurchaseFailed but sets CANCELED, which sends BuyIAP to its cancel branch.
		/// </summary>
		public void OnPurchaseCancelled(object sender, ReceiptReceivedEventArgs e)
		{
		    if (iapsState != IAPsState.OPENED)
		    {
		        return;
		    }
				
			Transaction transaction = FindActiveTransactionForProduct(e.Sku);
			if(transaction == null)
			{
				return;
			}
			
			transaction.state = Transaction.State.CANCELED;
		}


        /// <summary>
        /// On Amazon builds the receipt JSON is decoded, gets the plugin's userId added and is
        /// encoded again; other builds use the data as it is. The text is ASCII-encoded and then
        /// Base64-encoded, so "ab" becomes bytes 0x61 0x62 and then "YWI=". Non-ASCII characters
        /// turn into '?' before encoding.
        /// </summary>
        private string CreatePendingReceiptInfo(Receipt receipt)
        {
            var result = string.Empty;
            ADebug.Log("YC -- Receipt " + receipt.Data);
            string receiptData = string.Empty;

            if(AJavaTools.Properties.IsBuildAmazon())
            {
                var dict = Zenmetor.JSON.JSONCodec.Decode<Dictionary<string, object>>(receipt.Data, "Zenmetor.ContractKiller3.Game.Server.");
                dict["userId"] = AInAppPurchase.UserId;
                receiptData = Zenmetor.JSON.JSONCodec.Encode(dict, false);

                ADebug.Log("YC -- Receipt added userid " + receiptData);
            }
            else
            {
                receiptData = receipt.Data;
            }

            var receiptBytes = System.Text.Encoding.ASCII.GetBytes(receiptData);
            result = Convert.ToBase64String(receiptBytes);

            return result;
        }

        /// <summary>
        /// These three maps are filled by OnStoreItemsReceived and keyed by store sku. The lookups
        /// lower-case the product id before searching them.
        /// </summary>
        Dictionary<string, string> _itemsRecieved = new Dictionary<string, string>(); //sku(store) -> price(localized string)
        Dictionary<string, string> _currencyItemsRecieved = new Dictionary<string, string>(); //sku(store) -> currency
        /// <summary>
        /// Holds only the skus whose store description carried a numeric PriceValue.
        /// </summary>
        Dictionary<string, decimal> _currencyRecievedItemsPriceValues = new Dictionary<string, decimal>();
        public Dictionary<string, string> ItemsRecieved
        {
            get { return _itemsRecieved; }
        }

        public void OnStoreItemsReceived(object sender, StoreItemsReceivedEventArgs e)
		{
		    UnityEngine.Debug.Log("DDD: OnStoreItemsReceived");
				
		    // Only a RESULT_OK answer replaces the maps, and it replaces all three together. Any
		    // other status keeps the previous prices.
		    if (e.Status == ResponseStatus.RESULT_OK)
		    {
		        _itemsRecieved.Clear();
                _currencyItemsRecieved.Clear();
                _currencyRecievedItemsPriceValues.Clear();
				var itemDescriptions = e.Items;
				foreach(var description in itemDescriptions)
				{
					_itemsRecieved.Add(description.Sku, description.Price);
                    _currencyItemsRecieved.Add(description.Sku, description.CurrencyCode);
                    if(description.PriceValue.HasValue)
                    {
                        _currencyRecievedItemsPriceValues.Add(description.Sku, (decimal)description.PriceValue);
                    }
				}
			}
		}
		
		/// <summary>
		/// Returns the store's localized price for the lower-cased product id. When the store has
		/// not listed the id, it falls back to "$" followed by the configured default price.
		/// </summary>
		public string GetPriceOfIAP(IAPRef iapRef)
		{
			string priceString = null;
			string priceId = iapRef.product_id; 

		    Dictionary<string, string> itemsRecieved = ItemsRecieved;
		    if (itemsRecieved != null)
		    {
                itemsRecieved.TryGetValue(priceId.ToLower(), out priceString);
            }

            if (priceString != null)
		    {
                UnityEngine.Debug.Log("DDD: item.price " + priceId);
				return priceString;
			}
			else
			{
                UnityEngine.Debug.Log("DDD: default.price " + priceId);
				return "$" + iapRef.Get_default_price();
			}
		}
		#endregion ListenerAndHandling
		
		
		#region IAPsService
		/// <summary>
		/// Each handler is removed before it is added, so the repeated StartUp that Restart
		/// performs does not stack duplicate subscriptions. StartUp then asks the store for item
		/// details, which fill the price maps, and starts product validation.
		/// </summary>
		public override void StartUp()
		{
		    base.StartUp();
				
			// Grab the IAP Receipt receiving middleware
			AInAppPurchase.ReceiptReceived -= OnReceiptReceived;
			AInAppPurchase.ReceiptReceived += OnReceiptReceived;

			AInAppPurchase.PurchaseFailed -= OnPurchaseFailed;
			AInAppPurchase.PurchaseFailed += OnPurchaseFailed;

			AInAppPurchase.PurchaseCancelled -= OnPurchaseCancelled;
			AInAppPurchase.PurchaseCancelled += OnPurchaseCancelled;					

			AInAppPurchase.StoreItemsReceived -= OnStoreItemsReceived;
			AInAppPurchase.StoreItemsReceived += OnStoreItemsReceived;

            IAP.onProductsValidated -= Handle_IAPProductsValidationResult;
            IAP.onProductsValidated += Handle_IAPProductsValidationResult;
            IAP.onProductsValidationFailed -= Handle_IAPProductsValidationFailed;
            IAP.onProductsValidationFailed += Handle_IAPProductsValidationFailed;

            AIAP_Wrapper.Instance.QueryStoreItems();
		    ValidateProducts();
		}

		/// <summary>
		/// Removes the handlers that StartUp added, so that a service shut down by a restart no
		/// longer hears the store beside the one that replaces it.
		/// </summary>
		public override void ShutDown()
		{
			AInAppPurchase.ReceiptReceived -= OnReceiptReceived;
			AInAppPurchase.PurchaseFailed -= OnPurchaseFailed;
			AInAppPurchase.PurchaseCancelled -= OnPurchaseCancelled;
			AInAppPurchase.StoreItemsReceived -= OnStoreItemsReceived;
            IAP.onProductsValidated -= Handle_IAPProductsValidationResult;
            IAP.onProductsValidationFailed -= Handle_IAPProductsValidationFailed;
			base.ShutDown();
		}

        /// <summary>
        /// Collects this platform's product ids from reference data and hands them to IAP. The
        /// result comes back through the two handlers below, which set SUCCESSED or FAILED.
        /// </summary>
        void ValidateProducts()
		{		    
		    if (validationState == IAPsValiding.NONE || validationState == IAPsValiding.FAILED)
            {
                validationState = IAPsValiding.STARTED;
                productsInConfig = RefUtils
                    .FindAllIAPRefsByPlatform(Env.play.reference, AJavaTools.Properties.IsBuildAmazon() ? PlatformType.AMAZON : PlatformType.ANDROID)
                    .Select(iap => iap.Get_product_id()).ToList();

                IAP.ValidateProducts(productsInConfig.ToArray());
            }
		}

		void Handle_IAPProductsValidationResult(bool listChanged)
		{
		    // listChanged is sent to analytics as 1 for true and 0 for false.
		    Env.gameAnalytics.IAPADD__CUSTOM("IAPADD_PRODUCTS_VALIDATION_COMPLETED", null, null, null, null, listChanged ? 1 : 0); //IAPADD_PRODUCTS_VALIDATION_COMPLETED
			ADebug.Log("DDD: IAPs.Handle_IAPProductsValidationResult");
			Handle_IAPProductsValidationSucessfull();
		}

		void Handle_IAPProductsValidationFailed(string errMsg, int errCode)
		{
		    // Records the error code in analytics. Setting FAILED then lets the next
		    // ValidateProducts call try again.
		    Env.gameAnalytics.IAPADD__CUSTOM("IAPADD_PRODUCTS_VALIDATION_FAILED", null, null, null, null, errCode); //IAPADD_PRODUCTS_VALIDATION_FAILED
		    Handle_IAPProductsValidationFailed();
		}

		void Handle_IAPProductsValidationFailed()
		{
		    validationState = IAPsValiding.FAILED;
		}

		void Handle_IAPProductsValidationSucessfull()
		{
			validationState = IAPsValiding.SUCCESSED;
		}

		/// <summary>
		/// Replaces any running open sequence and sets OPENING. The sequence then runs these steps:
		/// validate, which does nothing if validation is already running or has succeeded; wait
		/// until validation ends; open if it succeeded; pause 0.1 s of real time; call onIAPsReady,
		/// or close and call onIAPsFailed. After a previous success the trigger passes at once.
		/// </summary>
		public void BeginIAPs(Action onIAPsReady, Action onIAPsFailed)
		{
			if(beginIAPsOperationSequence != null)
			{
				beginIAPsOperationSequence.Terminate();
			}
		    
            iapsState = IAPsState.OPENING;
            beginIAPsOperationSequence = new ActionSequence(
				new ActionCall(() => ValidateProducts()),				
                new ActionTrigger(() => validationState != IAPsValiding.NONE && validationState != IAPsValiding.STARTED),
				new ActionCall(() => 
				               {
                    // StartProcessing is called only on the step from OPENING to OPENED.
                    if(validationState == IAPsValiding.SUCCESSED && iapsState == IAPsState.OPENING)
                    {
                        iapsState = IAPsState.OPENED;
                        _iap.StartProcessing();
                    }
                }),
                new ActionDelayRealtimeSec(0.1f),
				new ActionCall(() => 
                {
					if(validationState == IAPsValiding.SUCCESSED)
					{
                        LangUtils.InvokeEvent( onIAPsReady );
					}
					else 
					{
                        iapsState = IAPsState.CLOSED;
                        LangUtils.InvokeEvent( onIAPsFailed );
                    }
                })
			);
			beginIAPsOperationSequence.Start();
		}
		
		/// <summary>
		/// Stops both sequences without changing iapsState or activeTransactions; Restart clears
		/// those itself.
		/// </summary>
		public void EndIAPs()
		{
			if(beginIAPsOperationSequence != null)
			{
				beginIAPsOperationSequence.Terminate();
			}
		
			if(buyIAPOperationSequence != null)
			{
				buyIAPOperationSequence.Terminate();
			}
		}

        /// <summary>
        /// Builds the GVS request data. It returns an empty object when IAP has no validated
        /// product for this id. Amazon takes price and currency from the validated product; Google
        /// Play takes them from the store item maps, which give -1 and an empty string for an
        /// unknown sku.
        /// </summary>
        GVS2ValidationData GetValidationData(string productId, string transactionId, string originalTransactionId, string receipt)
        {
            var iap = IAP.GetValidatedProduct(productId);
            if (iap == null)
            {
                return new GVS2ValidationData();
            }

            // so we can differntiate between the 2 stores for the receipt validation request
            var store = string.Empty;
            var actualReceipt = receipt;
            store = AJavaTools.Properties.IsBuildAmazon() ? "amazon" : "googleplay";

            // localCurrencyAmount and localCurrencyCode are the values the server receives for
            // analytics with this purchase.
            var analyticsData = new GVS2AnalyticsData()
            {
                localCurrencyAmount = AJavaTools.Properties.IsBuildAmazon() ? (double)iap.price : GetPriceValueByProductId(productId),
                localCurrencyCode = AJavaTools.Properties.IsBuildAmazon() ? iap.currencyCode : GetCurrencyCodeByProductId(productId)
            };
            // Pairs the device analytics id with the player id so the server can tie the purchase
            // to both.
            var identifier = new GVS2Identifier()
            {
                deviceAttribute = new GVS2Attribute()
                {
                    type = "IDFA",
                    value = Env.gameAnalytics.GetDeviceAnalyticId()
                },
                userAttribute = new GVS2Attribute()
                {
                    type = "PlayerID",
                    value = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId
                }
            };
            var validationData = new GVS2ValidationData
            {
                store = store,
                payload = actualReceipt,
                analyticsData = analyticsData,
                identifier = identifier
            };
            return validationData;
        }

        bool UseOriginalTransactionIdInGVSPayload()
        {
            // Reference flag, false when the key is absent. When false, durable products with an
            // original transaction id put that id first in the GVS request.
            return RefUtils.GetBoolOrDefault(Env.play.reference, "use_original_transaction_id_in_payload_for_gvs", false);
        }

        /// <summary>
        /// Builds the GSS request data used for subscriptions. It returns an empty object when the
        /// product is not validated. Price and currency always come from the validated product.
        /// </summary>
        GSSValidationData GetValidationDataGSS(String iapProductId, String iapReceipt)
        {
            IIAPProduct iap = IAP.GetValidatedProduct(iapProductId);
            if (iap == null)
            {
                return new GSSValidationData();
            }

            GSSAnalyticsData analyticsData = new GSSAnalyticsData()
            {
                localCurrencyAmount = (double)iap.price,
                localCurrencyCode = iap.currencyCode
            };
          
            GSSValidationData validationData = new GSSValidationData
            {
                productId = iapProductId,
                store = Cmd_IAPValidateGSS.Request.Parameters.GetGSSStore(),
                payload = iapReceipt,
                analyticsData = analyticsData,
                identifier = GSSIdentifier.Create()
            };
            return validationData;
        }
		
        /// <summary>
        /// Returns the first transaction with this product id in any letter case (the store answers
        /// with the lower-cased id it was asked for), or null if none is active.
        /// </summary>
        Transaction FindActiveTransactionForProduct(String productId)
		{
			Transaction transaction = activeTransactions.FirstOrDefault(t => string.Equals(t.productId, productId, StringComparison.OrdinalIgnoreCase));
			return transaction;
		}
        #endregion
		#region Buying
		public void RestoreLostTransactionsIfAny(Action action)
		{
            // The same callback runs on success and on failure, so the caller continues either
            // way.
            BeginIAPs(action, action);
		}

		/// <summary>
		/// Acts only when OPENED. Otherwise it does nothing and OnFinish is neither stored nor
		/// called.
		/// </summary>
		public void RestoreDurable(Action OnFinish)
		{
			if ( iapsState == IAPsState.OPENED)
			{                
				OnRestoreFinished = OnFinish;
                IAP.RestoreCompletedTransactions(Env.ids.telbetoIDHash);
			}
		}

		
		public void BuyIAP(IAPRef iap, Action onIAPComplete, Action onIAPCanceled, Action<int, string> onIAPTransactionFailed)
		{
            // Only one purchase sequence runs at a time. Starting a new purchase ends the waiting
            // of the previous one and drops its transaction, so that the store's answer reaches
            // the new one.
            if (buyIAPOperationSequence != null)
            {
                buyIAPOperationSequence.Terminate();
                activeTransactions.Clear();
            }

		    // This throw comes after any previous purchase sequence has already been terminated
		    // and its transaction cleared.
		    if (iapsState != IAPsState.OPENED)
		    {
		        throw new Exception("IAPS: Cannot process iaps purchase in illegal IAPs state.");
		    }

            // The new purchase waits 1 s of real time, requests the lower-cased id and waits for a
            // terminal state. It then removes its transaction and calls the matching callback.
            var productId = iap.Get_product_id();

            Transaction newActiveTransaction = new Transaction { productId = productId };
            activeTransactions.Add(newActiveTransaction);

            buyIAPOperationSequence = new ActionSequence (
                                          new ActionDelayRealtimeSec(1f),
                                          new ActionCall(() => AIAP_Wrapper.Instance.RequestPurchase(productId.ToLower())),
                                          new ActionTrigger(() => newActiveTransaction.state == Transaction.State.COMPLETE
                                                || newActiveTransaction.state == Transaction.State.FAILED
                                                || newActiveTransaction.state == Transaction.State.CANCELED),
                                          new ActionCall(() =>
							{
								switch(newActiveTransaction.state)
								{
                                case Transaction.State.COMPLETE:
                                    {
                                        activeTransactions.Remove(newActiveTransaction);
                                        LangUtils.InvokeEvent(onIAPComplete);
                                    } break;

                                case Transaction.State.CANCELED:
                                    {
                                        activeTransactions.Remove(newActiveTransaction);
                                        LangUtils.InvokeEvent(onIAPCanceled);
                                        // A cancel is also reported to Env.playhaven; failures and
                                        // completions are not.
                                        Env.playhaven.IAPCanceled();
                                    } break;

                                case Transaction.State.FAILED:
                                    {
                                        activeTransactions.Remove(newActiveTransaction);
                                        LangUtils.InvokeEvent(onIAPTransactionFailed, newActiveTransaction.result_errorCode, newActiveTransaction.result_errorMessage);
                                    } break;
								}
							})
                                        );
            buyIAPOperationSequence.Start();
		}

        /// <summary>
        /// An id unknown for this platform is only reported as a tracking error and is not added to
        /// the pending list. Subscriptions go through GSS. Other products go through GVS when the
        /// store's reference flag allows it (true by default), and otherwise through validateIAP.
        /// All three routes hand the response to ProcessIAPResponse with the same arguments.
        /// </summary>
        private void ValidateOnServerAndGrantIAP(string productId, string originalTransactionId, string transactionId, string receipt, ReceiptReceivedEventArgs androidReceipt)
		{
			var iap = RefUtils.FindIAPRefByPlatform(Env.play.reference, productId, AJavaTools.Properties.IsBuildAmazon() ? PlatformType.AMAZON : PlatformType.ANDROID);

			if (iap == null)
			{
				Env.playhaven.SendIapTrackingRequest(productId, PurchaseResult.Error);
			}
			else
			{
				productsBeingValidatedOnServer.Add(productId);

				if(UseGSSValidation(iap))
				{
					var data = GetValidationDataGSS(productId, receipt);
                    Env.cgs.SendCmd_IAPValidateGSS(new Cmd_IAPValidateGSS.Request.Parameters() { data = data }, productId, response =>
                    {
					    ProcessIAPResponse(response, iap, productId, originalTransactionId, transactionId, receipt, androidReceipt);                	
                    });
				}
				else if (UseGVSValidation())
				{
					bool useOriginalTransactionIdInPayload = UseOriginalTransactionIdInGVSPayload();
					bool hasNonNullNorEmptyOriginalTransactionId = !string.IsNullOrEmpty(originalTransactionId);
					bool isDurableAndHasOriginalTransactionId = hasNonNullNorEmptyOriginalTransactionId && iap.is_durable;
					// Example: with transaction "T", original "O", a durable product and the flag
					// false, the payload id is "O". With the flag true, a consumable, or a null or
					// empty original, it is "T".
					bool primaryTransactionIdIsOriginalTransactionId = !useOriginalTransactionIdInPayload && isDurableAndHasOriginalTransactionId;
					var primaryTransactionIdForPayload = primaryTransactionIdIsOriginalTransactionId ? originalTransactionId : transactionId;
					var data = GetValidationData(productId, primaryTransactionIdForPayload, originalTransactionId, receipt);
                    Env.cgs.SendCmd_IAPValidateGVS(new Cmd_IAPValidateGVS.Request.Parameters() { data = data, productId = productId }, productId, response =>
                    {
					    ProcessIAPResponse(response, iap, productId, originalTransactionId, transactionId, receipt, androidReceipt);	
					});
				}
				else
				{
				    var data = new TelbetoValidationData()
				                   {
				                       productId = productId,
				                       receipt = receipt
				                   };

                    Env.cgs.SendCmd_validateIAP(new Cmd_validateIAP.Request.Parameters()
                    {
                        platform = AJavaTools.Properties.IsBuildAmazon() ? PlatformType.AMAZON : PlatformType.ANDROID,
                        data = data
                    }, response =>
                    {
						ProcessIAPResponse(response, iap, productId, originalTransactionId, transactionId, receipt, androidReceipt);	
					});
				}
    		}
    	}

        /// <summary>
        /// When the server says to finalize, this grants the purchase and closes out the receipt.
        /// It stops the progress UI and confirms the stored receipt. For GSS it refreshes
        /// subscriptions and energy, and an empty renewal list counts as a refund. For a non-refund
        /// it reports revenue and grants the item. Both cases finalize the transaction. Otherwise
        /// it schedules a resend.
        /// </summary>
        public void ProcessIAPResponse(IAPResponse response, IAPRef iap, String productId, String originalTransactionId, String transactionId, String receipt,
            ReceiptReceivedEventArgs androidReceipt)
        { 
            if (response.shouldFinalize)
            {
                AJavaTools.UI.StopIndeterminateProgress();
                ConfirmAndroidReceipt(productId);
                bool isIAPRefund = false;

                var gssIAPResponse = response as GSSIAPResponse;
                if (gssIAPResponse != null)
                {
                    var newSubs = gssIAPResponse.newRenewalsForProduct;
                    // Zero new renewals marks the response as a refund, which skips the revenue
                    // reports and the granting below.
                    if (newSubs.Count <= 0)
                    {
                        isIAPRefund = true;
                    }

                    Env.play.rules.RefreshSubs(newSubs, Env.serverTime.UtcNow);

                    GameMessenger.Get<MessageEnergyChanged>()
                                        .Send(Env.play.rules.gameState.PlayerData.EnergyBars);
                }

                string currencyCode;
                    
                // currencyCode stays null when the store item list has no entry under this exact
                // id.
                _currencyItemsRecieved.TryGetValue( productId, out currencyCode);

                if(isIAPRefund == false)
                {
                    Zenmetor.Plugins.AStats.Adjust.TrackRevenueInUsd((decimal)iap.Get_default_price());
                }
           
                if(isIAPRefund == false)
                {
                    // Facebook gets the configured default price, converted to double through its
                    // string form, together with the store's currency code.
                    double price = Convert.ToDouble(iap.Get_default_price().ToString());
                    Facebook.LogPurchase(price, currencyCode);
                }

                if(isIAPRefund == false)
                {
                    IAPContext context = new IAPContext
                    {
                        iap = iap,
                        origin = IAPContext.Origin.STORE,
                        transactionId = transactionId
                    };
                    
                    // EndValidationIAP receives a STORE-origin context carrying the transaction
                    // id, and AddPurchaisedIAP then records the product.
                    Env.play.EndValidationIAP(iap, context);
                    Env.play.AddPurchaisedIAP(iap);
                }

                FinalizeServerValidationForProduct(productId, transactionId);
			}
			else
			{
                // The resend waits for the ResendRequestLater timeout and goes out only if the
                // wait ended without an exception. Meanwhile the id stays in
                // productsBeingValidatedOnServer, so new receipts for it are not sent again.
                WaitForSecondsOperation waitAction =
                        new WaitForSecondsOperation(Env.netflow.GetOperationTimeout(OperationCode.ResendRequestLater), null);
                waitAction.finished += () =>
                {
                    if (waitAction.exception == null)
                    {
                        ValidateOnServerAndGrantIAP(productId, null, transactionId, receipt, androidReceipt);
                    }
                    waitActions.Remove(waitAction);
                };
                waitActions.Add(waitAction);
			}
		}
		#endregion
		#region More
		/// <summary>
		/// Always returns the configured default price with "USD", whatever the store reported.
		/// </summary>
		public static void GetPriceAndCurrency(IAPRef iap, string productId, out decimal price, out string currency)
		{
			price = (decimal)iap.Get_default_price();
            currency = "USD";
		}
		
		public override void Update()
		{
		    base.Update();
		}
		
		/// <summary>
		/// Clears the pending validations, stops IAP processing, drops transactions, ends both
		/// sequences and cancels resend timers, then calls StartUp. validationState and iapsState
		/// are not reset, so a validation that already succeeded is not repeated.
		/// </summary>
		public void Restart()
		{
			productsBeingValidatedOnServer.Clear();
            IAP.StopProcessing();
			
			activeTransactions.Clear();			
			EndIAPs();

            // Backward iteration keeps the loop valid even if a cancelled operation's finished
            // handler removes it from the list.
            for (int i = waitActions.Count - 1; i >= 0; --i)
			{
				waitActions[i].Cancel();
			}
			waitActions.Clear();
			
			StartUp();
		}

        #endregion
		#region Extra stuff?

		/// <summary>
		/// Matches the product id with exact case. Returns null when IAP gives no validated list or
		/// no entry matches.
		/// </summary>
		public IIAPProduct GetIAPProduct(IAPRef iap)
		{
			string productId = iap.Get_product_id();
            var validatedProducts = IAP.GetValidatedProducts();
            return validatedProducts?.FirstOrDefault(p => productId == p.productIdentifier);
		}


		/// <summary>
		/// Tells IAP to finalize the store transaction, then removes one entry for the product so
		/// later receipts for it can be validated again.
		/// </summary>
		public void FinalizeServerValidationForProduct(String productId, String transactionId)
		{
            IAP.FinalizeTransaction(transactionId);
			productsBeingValidatedOnServer.Remove(productId);
		}

		/// <summary>
		/// Example: a default of 4.99 and a validated store price of 2.99 give salePrice 2.99;
		/// equal prices or an unvalidated product give null.
		/// </summary>
		public IAPs.SaleState GetIAPSaleState(IAPRef iap)
		{
			// no sale running.
			if (validationState != IAPsValiding.SUCCESSED)
			{
				return null;
			}
			
			var iapProduct = IAP.GetValidatedProducts().FirstOrDefault(p=>p.productIdentifier == iap.Get_product_id());
			if (iapProduct != null && 
			    (float)iapProduct.price != iap.Get_default_price())
			{
				return new SaleState { salePrice = (float)iapProduct.price };
			}
			
			return null;
		}
		
		/// <summary>
		/// Reads the flag for the current store, true when the key is absent, so GVS is the default
		/// route for products that are not subscriptions.
		/// </summary>
		public bool UseGVSValidation()
		{
		    bool useGvsValidation;
			if(AJavaTools.Properties.IsBuildAmazon())
			{
				useGvsValidation = RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_amazon", true);
			}
			else
			{
				useGvsValidation = RefUtils.GetBoolOrDefault(Env.play.reference, "use_gvs_validation_for_googleplay", true);
			}
			
			return useGvsValidation;
		}
		
		/// <summary>
		/// A subscription product always takes the GSS route in ValidateOnServerAndGrantIAP,
		/// whatever the GVS flags say.
		/// </summary>
		public bool UseGSSValidation(IAPRef iap)
		{
			return Env.play.rules.IsSubscription(iap);
		}

		/// <summary>
		/// Looks up the shortened subscription name among ANDROID products. It reports the
		/// configured default price to Adjust and a STORE-origin revenue context to analytics.
		/// </summary>
		private void TrackSubscriptionPurchase(string productId, string transactionId)
		{
			string shortProdId = AIAP_Wrapper.Instance.ShortenedSubName(productId);
			ADebug.Log("DDD: TrackSubscriptionPurchase " + shortProdId);
			{
				IAPRef iap = RefUtils.FindIAPRefByPlatform(Env.play.reference, shortProdId, PlatformType.ANDROID);
				
				if (iap != null)
				{
					decimal price;
					string currency;
					GetPriceAndCurrency(iap, productId, out price, out currency);
					
					{
						Zenmetor.Plugins.AStats.Adjust.TrackRevenueInUsd((decimal)iap.Get_default_price());
						
						var context = new IAPContext
						{
							iap = iap,
							origin = IAPContext.Origin.STORE,
							transactionId = transactionId
						};
						
						Env.gameAnalytics.TrackRevenue(context);
					}
				}
			}
		}

        /// <summary>
        /// Looks up the lower-cased id. It returns -1 when no price values were received or the sku
        /// is missing, and that value goes into the Google Play GVS analytics data.
        /// </summary>
        public double GetPriceValueByProductId(string product_id)
        {
            if (_currencyRecievedItemsPriceValues.Count > 0)
            {
                string item = null;
                item = product_id.ToLower();
				decimal itemValue;
                if( _currencyRecievedItemsPriceValues.TryGetValue(item, out itemValue))
                {
                    Debug.Log("DDD: item.price " + itemValue);
                    return (double)itemValue;
                }
            }
            Debug.Log("DDD: wrong product_id " + product_id);
            return -1f;
        }

        /// <summary>
        /// Same lookup for the currency code; it returns an empty string when the code is missing.
        /// </summary>
        public string GetCurrencyCodeByProductId(string product_id)
        {
            if (_currencyItemsRecieved.Count > 0)
            {
                string item = null;
                item = product_id.ToLower();
                string currency;
                if( _currencyItemsRecieved.TryGetValue(item, out currency))
                {
                    Debug.Log("DDD: item.currency code " + currency);
                    return currency;
                }
            }
            Debug.Log("DDD: wrong product_id " + product_id);
            return string.Empty;
        }
		#endregion
	}
}
