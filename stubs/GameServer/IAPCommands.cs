// Part of the game's server stand-in: the in-app purchase validation commands and their data.

using System;
using System.Collections.Generic;
using UnityEngine;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The answer to a receipt: shouldFinalize true means the purchase is granted and the store's
	/// transaction may be consumed; false means try again later.
	/// </summary>
	public class IAPResponse : CmdResponse
	{
		public bool shouldFinalize;
	}

	/// <summary>
	/// A subscription's answer: its renewals the server has not reported before. An empty list
	/// means the purchase was refunded.
	/// </summary>
	public class GSSIAPResponse : IAPResponse
	{
		public List<SubscriptionRenewal> newRenewalsForProduct = new List<SubscriptionRenewal>();
	}

	/// <summary>
	/// One paid period of a subscription.
	/// </summary>
	public class SubscriptionRenewal
	{
		public string productId;
		public string transactionId;
		public DateTime purchaseTime;
		public DateTime expiryTime;
	}

	/// <summary>
	/// A receipt validated by the game's own server.
	/// </summary>
	public class Cmd_validateIAP : Cmd<Cmd_validateIAP.Request.Parameters, IAPResponse>
	{
		public class Request
		{
			public class Parameters
			{
				public PlatformType platform;
				public TelbetoValidationData data;

				public class TelbetoValidationData
				{
					public string productId;
					public string receipt;
				}
			}
		}

		public class Response : IAPResponse { }
	}

	/// <summary>
	/// A receipt validated by the validation service (GVS).
	/// </summary>
	public class Cmd_IAPValidateGVS : Cmd<Cmd_IAPValidateGVS.Request.Parameters, IAPResponse>
	{
		public class Request
		{
			public class Parameters
			{
				public GVS2ValidationData data;
				public string productId;

				public class GVS2ValidationData
				{
					/// <summary>
					/// "amazon" or "googleplay".
					/// </summary>
					public string store;
					public string payload;
					public GVS2AnalyticsData analyticsData;
					public GVS2Identifier identifier;
				}

				public class GVS2AnalyticsData
				{
					public double localCurrencyAmount;
					public string localCurrencyCode;
				}

				public class GVS2Identifier
				{
					public GVS2Attribute deviceAttribute;
					public GVS2Attribute userAttribute;
				}

				public class GVS2Attribute
				{
					public string type;
					public string value;
				}
			}
		}

		public class Response : IAPResponse { }
	}

	/// <summary>
	/// A subscription's receipt validated by the subscription service (GSS).
	/// </summary>
	public class Cmd_IAPValidateGSS : Cmd<Cmd_IAPValidateGSS.Request.Parameters, GSSIAPResponse>
	{
		public class Request
		{
			public class Parameters
			{
				public GSSValidationData data;

				/// <summary>
				/// The store the build sells on; the stand-in's builds are Google Play builds.
				/// </summary>
				public static string GetGSSStore()
				{
					return "googleplay";
				}

				public class GSSValidationData
				{
					public string productId;
					public string store;

					/// <summary>
					/// The receipt, Base64.
					/// </summary>
					public string payload;
					public GSSAnalyticsData analyticsData;
					public GSSIdentifier identifier;
				}

				public class GSSAnalyticsData
				{
					public double localCurrencyAmount;
					public string localCurrencyCode;
				}

				/// <summary>
				/// Who bought: the signed-in player on this device.
				/// </summary>
				public class GSSIdentifier
				{
					public string playerId;
					public string deviceId;

					public static GSSIdentifier Create()
					{
						return new GSSIdentifier
						{
							playerId = zenmetor.Telbeto.Telbeto.Instance.playerInfo.playerId,
							deviceId = SystemInfo.deviceUniqueIdentifier,
						};
					}
				}
			}
		}

		public class Response : GSSIAPResponse { }
	}
}
