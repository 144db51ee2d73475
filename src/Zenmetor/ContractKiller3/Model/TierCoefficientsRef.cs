/*
 * Holds a tier's formula coefficients and currency conversion ratios. It also keeps one static
 * list of all tier records sorted by tier_for_formula. The first CacheReference call while that
 * list is null builds it, and GetAllSorted serves it. Refresh parses the possibly overridden
 * convertedList text into inflationCoefficients.
 */
using System.Collections.Generic;
using MiniJSON;
namespace Zenmetor.ContractKiller3.Model
{
  public class TierCoefficientsRef : EntityRef, IOverridableRef
  {
  	public float tier_for_formula { get; set; }
  	public float coeffA { get; set; }
    public float Get_coeffA()
    {
      return GetOverrideOrDefault("coeffA", coeffA);
    }

    public float coeffB { get; set; }
    public float Get_coeffB()
    {
      return GetOverrideOrDefault("coeffB", coeffB);
    }

		[ConvertedList(typeof(CurrencyConversionRatio))]
		public string convertedList;
		public List<CurrencyConversionRatio> inflationCoefficients;

		public string GetConvertedList()
		{
			return GetOverrideOrDefault(nameof(convertedList), convertedList);
		}

		public void Refresh()
		{
			inflationCoefficients = RefUtils.ReadAll<CurrencyConversionRatio>(GetConvertedList());
		}

		/// <summary>
		/// Shared by all instances: null until a CacheReference call fills it, and null again after
		/// any ClearCache.
		/// </summary>
		static List<TierCoefficientsRef> _sorted;

		public override void ClearCache()
		{
			base.ClearCache();
			_sorted = null;
		}

		public override void CacheReference(IReference iReference)
		{
			base.CacheReference(iReference);
			if (_sorted == null)
			{
				_sorted = iReference.GetAll<TierCoefficientsRef>();
				// Sorts ascending in place; for example, tiers 3, 1, 2 become 1, 2, 3.
				_sorted.Sort((a, b) => a.tier_for_formula.CompareTo(b.tier_for_formula));
			}

		}
		public static List<TierCoefficientsRef> GetAllSorted()
		{
			return _sorted;
		}
	}
}
