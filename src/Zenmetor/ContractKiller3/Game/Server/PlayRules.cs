using System;
using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The game's rules over the catalogue and the player's state.
	/// </summary>
	public class PlayRules
	{
		public IReference reference;
		public StoreRules storeRules;
		public GameState gameState;

		public PlayRules(IReference reference, StoreRules storeRules, GameState gameState)
		{
			this.reference = reference;
			this.storeRules = storeRules;
			this.gameState = gameState;
			_currencyRules = new CurrencyRules(this);
		}

		#region Currencies

		private readonly CurrencyRules _currencyRules;

		public CurrencyRules GetCurrencyRules()
		{
			return _currencyRules;
		}

		public bool HasEnoughCurrency(string currencyId, long amount)
		{
			return _currencyRules.GetCurrencyAmount(currencyId) >= amount;
		}

		/// <summary>
		/// How much of the amount the player's balance does not cover; zero when it does.
		/// </summary>
		public long GetLackOfCurrency(string currencyId, long amount)
		{
			return Math.Max(0, amount - _currencyRules.GetCurrencyAmount(currencyId));
		}

		/// <summary>
		/// The coefficients of the highest tier at or below the one given; the lowest tier's below
		/// them all.
		/// </summary>
		public TierCoefficientsRef GetCoeffsByTier(float tier)
		{
			var sorted = TierCoefficientsRef.GetAllSorted();
			var result = sorted[0];
			foreach (var coeffs in sorted)
			{
				if (coeffs.tier_for_formula <= tier)
					result = coeffs;
			}
			return result;
		}

		/// <summary>
		/// What an amount of one currency costs in another at the tier's ratios, rounded up: with
		/// ratios sc 1 and hc 80, 160 sc cost 2 hc and 161 sc cost 3.
		/// </summary>
		public long GetConvertedValue(string currencyId, TierCoefficientsRef coeffs, string convertibleCurrencyId, long amount)
		{
			return (long)Math.Ceiling(amount * (double)GetRatio(coeffs, currencyId) / GetRatio(coeffs, convertibleCurrencyId));
		}

		public void ConsumeCurrency(string currencyId, long price, bool withConversion)
		{
			ConsumeCurrency(null, currencyId, price, withConversion, GetCoeffsByTier(1));
		}

		/// <summary>
		/// Takes the price from the player's balance. With conversion, what the balance lacks is
		/// paid in the conversion currency at the coefficients' ratios. A price the player cannot
		/// pay throws and takes nothing.
		/// </summary>
		public void ConsumeCurrency(StoreItemRef item, string currencyId, long price, bool withConversion, TierCoefficientsRef coeffs)
		{
			long lack = GetLackOfCurrency(currencyId, price);
			string convertibleId = _currencyRules.GetDefaultConversionCurrency();
			withConversion &= currencyId != convertibleId;
			long converted = lack > 0 && withConversion ? GetConvertedValue(currencyId, coeffs, convertibleId, lack) : 0;
			if ((lack > 0 && !withConversion) || !HasEnoughCurrency(convertibleId, converted))
				throw new InvalidOperationException(string.Format("Not enough {0} to pay {1}", currencyId, price));

			gameState.currencies[currencyId] = _currencyRules.GetCurrencyAmount(currencyId) - (price - lack);
			if (converted > 0)
				gameState.currencies[convertibleId] = _currencyRules.GetCurrencyAmount(convertibleId) - converted;
		}

		/// <summary>
		/// The store item's price in the currency: its main price, or its secondary one, or zero
		/// when it is not sold for that currency.
		/// </summary>
		public static long GetPrice(StoreItemRef item, string currencyId)
		{
			if (item.GetMainPriceCurrency() == currencyId)
				return item.GetMainPrice();
			if (item.GetSecondaryPriceCurrency() == currencyId)
				return item.GetSecondaryPrice();
			return 0;
		}

		private static float GetRatio(TierCoefficientsRef coeffs, string currencyId)
		{
			var ratio = coeffs.inflationCoefficients.Find(r => r.currencyId == currencyId);
			if (ratio == null)
				throw new InvalidOperationException(string.Format("Tier {0} has no ratio for {1}", coeffs.tier_for_formula, currencyId));
			return ratio.ratio;
		}

		#endregion
	}
}
