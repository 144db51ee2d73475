using System;
using System.Collections.Generic;
using Xunit;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Game.Tests
{
	public class PlayRulesTests : EngineTest
	{
		private readonly PlayRules _rules;

		public PlayRulesTests()
		{
			BootGame();
			_rules = new PlayRules(Env.play.reference, new StoreRules(), new GameState());
			_rules.gameState.currencies["sc"] = 100;
			_rules.gameState.currencies["hc"] = 5;
		}

		[Fact]
		public void ConsumeCurrency_TakesThePriceAndConvertsWhatIsLackingIntoHardCurrency()
		{
			_rules.ConsumeCurrency("sc", 40, false);
			Assert.Equal(60, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));

			// 160 sc lacks 100; at tier 1 (hc worth 80 sc) that costs 1.25, so 2 hc.
			_rules.ConsumeCurrency(null, "sc", 160, true, _rules.GetCoeffsByTier(1));
			Assert.Equal(0, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Equal(3, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
		}

		[Fact]
		public void ConsumeCurrency_RefusesAPriceThePlayerCannotPay()
		{
			Assert.Throws<InvalidOperationException>(() => _rules.ConsumeCurrency("sc", 101, false));
			Assert.Throws<InvalidOperationException>(() => _rules.ConsumeCurrency(null, "sc", 100 + 6 * 80 + 1, true, _rules.GetCoeffsByTier(1)));
			Assert.Throws<InvalidOperationException>(() => _rules.ConsumeCurrency(null, "hc", 6, true, _rules.GetCoeffsByTier(1)));
			Assert.Equal(100, _rules.GetCurrencyRules().GetCurrencyAmount("sc"));
			Assert.Equal(5, _rules.GetCurrencyRules().GetCurrencyAmount("hc"));
			Assert.Equal(0, _rules.GetCurrencyRules().GetCurrencyAmount("tc"));
		}

		[Fact]
		public void Conversion_UsesTheTiersRatiosRoundedUp()
		{
			Assert.Equal(1f, _rules.GetCoeffsByTier(0.5f).tier_for_formula);
			Assert.Equal(2f, _rules.GetCoeffsByTier(2.7f).tier_for_formula);
			Assert.Equal(2, _rules.GetConvertedValue("sc", _rules.GetCoeffsByTier(1), "hc", 160));
			Assert.Equal(3, _rules.GetConvertedValue("sc", _rules.GetCoeffsByTier(1), "hc", 161));
			Assert.Equal(2, _rules.GetConvertedValue("sc", _rules.GetCoeffsByTier(3), "hc", 240));
			Assert.Equal(0, _rules.GetLackOfCurrency("sc", 100));
			Assert.Equal(1, _rules.GetLackOfCurrency("sc", 101));
			Assert.Throws<InvalidOperationException>(() => _rules.GetConvertedValue("tc", _rules.GetCoeffsByTier(1), "hc", 1));
		}

		[Fact]
		public void CurrencyRulesAndPrices_FollowTheCatalogue()
		{
			Assert.Equal("hc", (string)_rules.GetCurrencyRules().GetHCCurrency().id);
			Assert.Equal("sc", (string)_rules.GetCurrencyRules().GetSCCurrency().id);
			Assert.Equal("hc", _rules.GetCurrencyRules().GetDefaultConversionCurrency());

			var offer = Env.play.reference.Get<StoreItemRef>("store_energy_refill_small");
			Assert.Equal(offer.GetMainPrice(), PlayRules.GetPrice(offer, offer.GetMainPriceCurrency()));
			Assert.Equal(0, PlayRules.GetPrice(offer, "tc"));
		}
	}
}
