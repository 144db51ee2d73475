using Zenmetor.ContractKiller3;
using Zenmetor.ContractKiller3.Game.Server;
using Zenmetor.ContractKiller3.Model;

namespace Analytics
{
	/// <summary>
	/// The figures that the analytics events report, read from the player's state and the
	/// catalogue.
	/// </summary>
	public static class Calculator
	{
		// The origin is recorded by Navigate; the rank by the global events once they join, until
		// then none.
		private static string _originNavigation = string.Empty;
		private static int _globalEventRank;

		public static int PlayerLevel()
		{
			return Env.play.rules.GetPlayerLevel();
		}

		/// <summary>
		/// The player's rank in the last global event; 0 for none.
		/// </summary>
		public static int GetGlobalEventRank()
		{
			return _globalEventRank;
		}

		/// <summary>
		/// The player's equipped weapon of the type; null when none is.
		/// </summary>
		public static PlayerWeaponDescriptor GetWeapon(WeaponType type)
		{
			var weapon = Env.play.rules.GetEquippedWeaponByType(type);
			return weapon == null ? null : Env.player.GetWeapon(weapon.id);
		}

		public static long HardCurrencyBalance()
		{
			return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(CurrencyRules.HARD_CURRENCY);
		}

		public static long SoftCurrencyBalance()
		{
			return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(CurrencyRules.SOFT_CURRENCY);
		}

		public static long ThirdCurrencyBalance()
		{
			return Env.play.rules.GetCurrencyRules().GetCurrencyAmount(CurrencyRules.THIRD_CURRENCY);
		}

		/// <summary>
		/// The pack bought: its product id on the store.
		/// </summary>
		public static string IAPPack(IAPContext context)
		{
			return context.iap.Get_product_id();
		}

		/// <summary>
		/// The pack's price in US dollars.
		/// </summary>
		public static float IAPCost(IAPContext context)
		{
			return context.iap.Get_default_price();
		}

		/// <summary>
		/// Where the player came from to the screen they are on: a screen's name or a store
		/// category's id; empty for none.
		/// </summary>
		public static string GetOriginNavigation()
		{
			return _originNavigation;
		}

		private static string _navigation = string.Empty;

		/// <summary>
		/// The player goes to the named screen: the screen they were on becomes the origin.
		/// </summary>
		public static void Navigate(string name)
		{
			_originNavigation = _navigation;
			_navigation = name;
		}

		// The opponent of the fight being reported: their rating, which nothing records yet.
		private static int _opponentRating;

		public static int GetOpponentRating()
		{
			return _opponentRating;
		}

		// The opponent's victory points and the player's reward from the fight: no event of this
		// build reports them, so they are not kept.
		public static void SetOpponentVP(int vp)
		{
		}

		public static void SetPlayerPVP_VPReward(long vp)
		{
		}

		public static void SetPlayerPVPReward(RewardData reward)
		{
		}
	}
}
