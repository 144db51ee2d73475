using System.Collections.Generic;
using Zenmetor.JSON;
using Zenmetor.StringInterning;

namespace Zenmetor.ContractKiller3.Model
{
	/// <summary>
	/// Helpers over the catalogue: common values by key, converted lists and IAPs by platform.
	/// </summary>
	public static class RefUtils
	{
		public const string MODEL_TYPE_PREFIX = "Zenmetor.ContractKiller3.Model.";

		public static float GetFloat(IReference reference, string key)
		{
			return reference.GetCommonValue(key, 0f);
		}

		public static bool GetBool(IReference reference, string key)
		{
			return reference.GetCommonValue(key, false);
		}

		public static string GetString(IReference reference, string key)
		{
			return reference.GetCommonValue<string>(key, null);
		}

		public static bool GetBoolOrDefault(IReference reference, string key, bool defaultValue)
		{
			return reference.GetCommonValue(key, defaultValue);
		}

		public static int GetIntOrDefault(IReference reference, string key, int defaultValue)
		{
			return reference.GetCommonValue(key, defaultValue);
		}

		public static string GetStringOrDefault(IReference reference, string key, string defaultValue)
		{
			return reference.GetCommonValue(key, defaultValue);
		}

		/// <summary>
		/// An absent key gives an empty list.
		/// </summary>
		public static List<string> GetListOfString(IReference reference, string key)
		{
			return reference.GetCommonValue(key, new List<string>());
		}

		/// <summary>
		/// Reads the JSON list of a [ConvertedList] field; null or empty text gives an empty list.
		/// </summary>
		public static List<T> ReadAll<T>(string convertedList)
		{
			if (string.IsNullOrEmpty(convertedList))
				return new List<T>();
			return JSONCodec.Decode<List<T>>(convertedList, MODEL_TYPE_PREFIX);
		}

		public static List<IAPRef> FindAllIAPRefsByPlatform(IReference reference, PlatformType platform)
		{
			return reference.GetAll<IAPRef>().FindAll(iap => IsIAPAvailableForPlatform(iap, platform));
		}

		/// <summary>
		/// The IAP sold on the platform under the product id in any letter case (the store's SKUs
		/// are lower case), or null.
		/// </summary>
		public static IAPRef FindIAPRefByPlatform(IReference reference, string productId, PlatformType platform)
		{
			return reference.GetAll<IAPRef>().Find(iap => string.Equals(iap.product_id, productId, System.StringComparison.OrdinalIgnoreCase) && IsIAPAvailableForPlatform(iap, platform));
		}

		public static bool IsIAPAvailableForPlatform(IAPRef iap, PlatformType platform)
		{
			return iap.platform == platform;
		}
	}
}
