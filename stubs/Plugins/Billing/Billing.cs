// Stand-in for the app store's billing (Zenmetor.IAP's store side, the AInAppPurchase plugin and its AIAP_Wrapper): a purchase is answered unpaid unless a test sets paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Zenmetor.Plugins.AInAppPurchase;

namespace Zenmetor.IAP
{
	/// <summary>
	/// The store: its products are the catalogue's Google Play IAPs at their default prices (USD).
	/// A purchase is unpaid (cancelled) unless a test sets paid; a paid one raises ReceiptReceived
	/// with a new receipt for the SKU, kept until it is confirmed.
	/// </summary>
	public static class Billing
	{
		public static bool paid;
		// Set by a test: product validation fails, or a purchase fails (PurchaseFailed).
		public static bool validationFails;
		public static bool purchaseFails;

		// Receipts paid and not yet confirmed (consumed), in order.
		public static readonly List<Receipt> unconfirmed = new List<Receipt>();
		public static readonly List<string> requested = new List<string>();
		private static int _orders;
		private static Dictionary<string, decimal> _products;

		/// <summary>
		/// As a new app process: not paid again, no receipts held, nothing requested, nobody
		/// listening to the plugin's events.
		/// </summary>
		public static void Reset()
		{
			AInAppPurchase.Reset();
			paid = false;
			validationFails = false;
			purchaseFails = false;
			_orders = 0;
			unconfirmed.Clear();
			requested.Clear();
			_products = null;
		}

		/// <summary>
		/// SKU (lower case) to default price, read from the catalogue under Application.dataPath.
		/// </summary>
		public static Dictionary<string, decimal> products
		{
			get
			{
				if (_products == null)
					_products = ReadProducts(Path.Combine(Application.dataPath, "Config/Data/XML/CK3/reference.bin.lz4"));
				return _products;
			}
		}

		private static Dictionary<string, decimal> ReadProducts(string file)
		{
			var result = new Dictionary<string, decimal>();
			try
			{
				using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
				{
					JsonElement records, iaps;
					if (!doc.RootElement.TryGetProperty("records", out records) || !records.TryGetProperty("IAPRef", out iaps))
						return result;
					foreach (var iap in iaps.EnumerateArray())
					{
						JsonElement id, price, platform;
						if (!iap.TryGetProperty("product_id", out id))
							continue;
						if (iap.TryGetProperty("platform", out platform) && platform.ValueKind == JsonValueKind.String
							&& platform.GetString() != "ANDROID" && platform.GetString() != "GOOGLE" && platform.GetString() != "Android")
							continue;
						result[id.GetString().ToLower()] = iap.TryGetProperty("default_price", out price) ? price.GetDecimal() : 0m;
					}
				}
			}
			catch (Exception e)
			{
				Debug.Log("Billing: no products (" + e.Message + ")");
			}
			return result;
		}

		/// <summary>
		/// The store's answer to a purchase request: a receipt when paid, otherwise cancelled.
		/// </summary>
		public static void Request(string sku)
		{
			requested.Add(sku);
			Debug.Log("Billing: RequestPurchase " + sku + (purchaseFails ? " failed" : paid ? " paid" : " unpaid"));
			if (purchaseFails)
			{
				AInAppPurchase.RaisePurchaseFailed(new ReceiptReceivedEventArgs(null, sku, ResponseOrigin.PURCHASE));
				return;
			}
			if (!paid)
			{
				AInAppPurchase.RaisePurchaseCancelled(new ReceiptReceivedEventArgs(null, sku, ResponseOrigin.PURCHASE));
				return;
			}
			_orders++;
			var token = "token-" + _orders;
			var receipt = new Receipt(sku, ItemType.ITEM_TYPE_INAPP, token,
				"{\"orderId\":\"GPA." + _orders + "\",\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + token + "\"}");
			unconfirmed.Add(receipt);
			AInAppPurchase.RaiseReceiptReceived(new ReceiptReceivedEventArgs(receipt, sku, ResponseOrigin.PURCHASE));
		}

		/// <summary>
		/// The store replays each receipt not yet confirmed.
		/// </summary>
		public static void Replay()
		{
			foreach (var receipt in unconfirmed.ToList())
				AInAppPurchase.RaiseReceiptReceived(new ReceiptReceivedEventArgs(receipt, receipt.Sku, ResponseOrigin.GET_PURCHASES));
		}
	}

	public interface IIAPProduct
	{
		string productIdentifier { get; }
		decimal price { get; }
		string currencyCode { get; }
	}

	public interface IIAP
	{
		event Action<bool> onProductsValidated;
		event Action<string, int> onProductsValidationFailed;
		void ValidateProducts(string[] productIds);
		IIAPProduct GetValidatedProduct(string productId);
		List<IIAPProduct> GetValidatedProducts();
		int GetValidatedProductsCount();
		void StartProcessing();
		void StopProcessing();
		void RestoreCompletedTransactions(string userHash);
		void FinalizeTransaction(string transactionId);
	}

	/// <summary>
	/// Product validation against the store: the ids the store sells are validated, at its prices.
	/// </summary>
	public class IAPDummy : IIAP
	{
		class Product : IIAPProduct
		{
			public string productIdentifier { get; set; }
			public decimal price { get; set; }
			public string currencyCode { get; set; }
		}

		private List<IIAPProduct> _validated;

		public event Action<bool> onProductsValidated;
		public event Action<string, int> onProductsValidationFailed;

		/// <summary>
		/// Validates the ids the store sells; when a test sets Billing.validationFails, nothing is
		/// validated and onProductsValidationFailed is raised instead.
		/// </summary>
		public void ValidateProducts(string[] productIds)
		{
			if (Billing.validationFails)
			{
				_validated = null;
				Debug.Log("IAPDummy: ValidateProducts failed");
				if (onProductsValidationFailed != null)
					onProductsValidationFailed("store unavailable", -1);
				return;
			}
			var before = _validated;
			_validated = new List<IIAPProduct>();
			foreach (var id in productIds)
			{
				decimal price;
				if (Billing.products.TryGetValue(id.ToLower(), out price))
					_validated.Add(new Product { productIdentifier = id, price = price, currencyCode = "USD" });
			}
			bool changed = before == null || !before.Select(p => p.productIdentifier).SequenceEqual(_validated.Select(p => p.productIdentifier));
			Debug.Log("IAPDummy: ValidateProducts " + _validated.Count + "/" + productIds.Length);
			if (onProductsValidated != null)
				onProductsValidated(changed);
		}

		public IIAPProduct GetValidatedProduct(string productId)
		{
			return _validated == null ? null : _validated.FirstOrDefault(p => p.productIdentifier == productId);
		}

		public List<IIAPProduct> GetValidatedProducts()
		{
			return _validated;
		}

		public int GetValidatedProductsCount()
		{
			return _validated == null ? 0 : _validated.Count;
		}

		// The store answers each request at once (Billing.Request), so there is no queue to start or stop.
		public void StartProcessing()
		{
		}

		public void StopProcessing()
		{
		}

		public void RestoreCompletedTransactions(string userHash)
		{
			Debug.Log("IAPDummy: RestoreCompletedTransactions " + userHash);
			Billing.Replay();
		}

		// A receipt is consumed by its Confirm; the store keeps nothing else of a transaction.
		public void FinalizeTransaction(string transactionId)
		{
		}
	}
}

namespace Zenmetor.Plugins.AInAppPurchase
{
	[Flags]
	public enum ItemType
	{
		ITEM_TYPE_INAPP = 1,
		ITEM_TYPE_SUBS = 2,
		DURABLE = 4,
	}

	public enum ResponseOrigin
	{
		PURCHASE,
		GET_PURCHASES,
	}

	public enum ResponseStatus
	{
		RESULT_OK,
		RESULT_ERROR,
	}

	public class Receipt
	{
		public string Sku { get; private set; }
		public ItemType Type { get; private set; }
		public string Token { get; private set; }
		public string Data { get; private set; }

		public Receipt(string sku, ItemType type, string token, string data)
		{
			Sku = sku;
			Type = type;
			Token = token;
			Data = data;
		}

		/// <summary>
		/// Consumes the purchase: the store no longer replays it.
		/// </summary>
		public void Confirm()
		{
			Zenmetor.IAP.Billing.unconfirmed.Remove(this);
			Debug.Log("AInAppPurchase: Confirm " + Sku);
		}
	}

	public class ReceiptReceivedEventArgs : EventArgs
	{
		public Receipt Receipt { get; private set; }
		public string Sku { get; private set; }
		public ResponseOrigin ResponseOrigin { get; private set; }

		public ReceiptReceivedEventArgs(Receipt receipt, string sku, ResponseOrigin origin)
		{
			Receipt = receipt;
			Sku = sku;
			ResponseOrigin = origin;
		}
	}

	public class StoreItem
	{
		public string Sku;
		public string Price;
		public string CurrencyCode;
		public decimal? PriceValue;
	}

	public class StoreItemsReceivedEventArgs : EventArgs
	{
		public ResponseStatus Status;
		public List<StoreItem> Items = new List<StoreItem>();
	}

	public static class AInAppPurchase
	{
		public static event EventHandler<ReceiptReceivedEventArgs> ReceiptReceived;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseFailed;
		public static event EventHandler<ReceiptReceivedEventArgs> PurchaseCancelled;
		public static event EventHandler<StoreItemsReceivedEventArgs> StoreItemsReceived;

		public static string UserId
		{
			get { return "store-user"; }
		}

		public static void Reset()
		{
			ReceiptReceived = null;
			PurchaseFailed = null;
			PurchaseCancelled = null;
			StoreItemsReceived = null;
		}

		public static void RaiseReceiptReceived(ReceiptReceivedEventArgs e)
		{
			if (ReceiptReceived != null)
				ReceiptReceived(null, e);
		}

		public static void RaisePurchaseFailed(ReceiptReceivedEventArgs e)
		{
			if (PurchaseFailed != null)
				PurchaseFailed(null, e);
		}

		public static void RaisePurchaseCancelled(ReceiptReceivedEventArgs e)
		{
			if (PurchaseCancelled != null)
				PurchaseCancelled(null, e);
		}

		public static void RaiseStoreItemsReceived(StoreItemsReceivedEventArgs e)
		{
			if (StoreItemsReceived != null)
				StoreItemsReceived(null, e);
		}
	}
}

namespace ZenmetorUnity.Wrapper
{
	using Zenmetor.IAP;

	public class AIAP_Wrapper
	{
		public static readonly AIAP_Wrapper Instance = new AIAP_Wrapper();

		/// <summary>
		/// Answers with the store's products: "$" and the price, in USD.
		/// </summary>
		public void QueryStoreItems()
		{
			var e = new StoreItemsReceivedEventArgs { Status = ResponseStatus.RESULT_OK };
			foreach (var product in Billing.products)
				e.Items.Add(new StoreItem { Sku = product.Key, Price = "$" + product.Value.ToString(System.Globalization.CultureInfo.InvariantCulture), CurrencyCode = "USD", PriceValue = product.Value });
			Debug.Log("AIAP_Wrapper: QueryStoreItems " + e.Items.Count);
			AInAppPurchase.RaiseStoreItemsReceived(e);
		}

		/// <summary>
		/// The purchases owned and not yet confirmed are raised again (GET_PURCHASES).
		/// </summary>
		public void QueryOwnedItems()
		{
			Debug.Log("AIAP_Wrapper: QueryOwnedItems");
			Billing.Replay();
		}

		public void RequestPurchase(string sku)
		{
			Billing.Request(sku);
		}

		/// <summary>
		/// A subscription's SKU without the store's period suffix ("...vip_monthly.p1m" gives
		/// "...vip_monthly"); any other SKU as it is.
		/// </summary>
		public string ShortenedSubName(string sku)
		{
			int dot = sku.LastIndexOf(".p", StringComparison.Ordinal);
			return dot > 0 && dot == sku.Length - 4 ? sku.Substring(0, dot) : sku;
		}
	}
}

public static class ADebug
{
	public static void Log(string message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void LogError(string message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
