using Zenmetor.ContractKiller3.Model;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's currencies: the balances, and which currency plays which part (hard "hc",
	/// soft "sc", third "tc", fourth "fc", robotokens, and the elite nanocrystals and nanomaterials).
	/// </summary>
	public class CurrencyRules
	{
		public const string HARD_CURRENCY = "hc";
		public const string SOFT_CURRENCY = "sc";
		public const string THIRD_CURRENCY = "tc";
		public const string FOURTH_CURRENCY = "fc";
		public const string ROBOTOKENS = "robotokens";
		public const string NANOCRYSTALS = "nanocrystals";
		public const string NANOMATERIALS = "nanomaterials";

		private readonly PlayRules _rules;

		public CurrencyRules(PlayRules rules)
		{
			_rules = rules;
		}

		/// <summary>
		/// Zero for a currency the player has never had.
		/// </summary>
		public long GetCurrencyAmount(string currencyId)
		{
			long amount;
			return _rules.gameState.currencies.TryGetValue(currencyId, out amount) ? amount : 0;
		}

		public CurrencyRef GetHCCurrency()
		{
			return _rules.reference.Get<CurrencyRef>(HARD_CURRENCY);
		}

		public CurrencyRef GetSCCurrency()
		{
			return _rules.reference.Get<CurrencyRef>(SOFT_CURRENCY);
		}

		public CurrencyRef GetTCCurrency()
		{
			return _rules.reference.Get<CurrencyRef>(THIRD_CURRENCY);
		}

		public CurrencyRef GetFCCurrency()
		{
			return _rules.reference.Get<CurrencyRef>(FOURTH_CURRENCY);
		}

		public CurrencyRef GetRobotokensCurrency()
		{
			return _rules.reference.Get<CurrencyRef>(ROBOTOKENS);
		}

		/// <summary>
		/// The elite currencies, paid for robots.
		/// </summary>
		public CurrencyRef GetNanocrystals()
		{
			return _rules.reference.Get<CurrencyRef>(NANOCRYSTALS);
		}

		public CurrencyRef GetNanomaterials()
		{
			return _rules.reference.Get<CurrencyRef>(NANOMATERIALS);
		}

		/// <summary>
		/// The third currency, won into the vault in duels.
		/// </summary>
		public string GetVaultCurrency()
		{
			return THIRD_CURRENCY;
		}

		/// <summary>
		/// The hard currency given for turning on the clan's push notifications.
		/// </summary>
		public string GetPushNotificationCurrency()
		{
			return HARD_CURRENCY;
		}

		/// <summary>
		/// The currency endless-mode tickets are sold for: the hard currency.
		/// </summary>
		public CurrencyRef GetEndlessModeTicketCurrency()
		{
			return GetHCCurrency();
		}

		/// <summary>
		/// The hard currency given for rating the game.
		/// </summary>
		public string GetRateMeCurrency()
		{
			return HARD_CURRENCY;
		}

		/// <summary>
		/// The hard currency given to subscribers.
		/// </summary>
		public string GetSubscribersCurrency()
		{
			return HARD_CURRENCY;
		}

		/// <summary>
		/// The currency that pays for what the player lacks of another: the hard currency.
		/// </summary>
		public string GetDefaultConversionCurrency()
		{
			return HARD_CURRENCY;
		}
	}
}
