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
		// Recorded by the navigation and the global events as they join; until then no origin and
		// no rank.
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
		/// The player's weapon of the type: the first of that type they hold, since the state keeps
		/// no equipped slot yet; null when they hold none.
		/// </summary>
		public static PlayerWeaponDescriptor GetWeapon(WeaponType type)
		{
			foreach (var itemId in Env.play.rules.gameState.Inventory.items)
			{
				var weapon = Env.play.reference.Find<PlayerWeaponRef>(itemId);
				if (weapon != null && weapon.Get_type() == type)
					return Env.player.GetWeapon(itemId);
			}
			return null;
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

		// The opponent of the fight being reported: their rating and the victory points they end
		// it with; and the player's reward from it, while it is reported.
		private static int _opponentRating;
		private static int _opponentVP;
		private static long _playerPVP_VPReward;
		private static RewardData _playerPVPReward;

		public static int GetOpponentRating()
		{
			return _opponentRating;
		}

		public static void SetOpponentVP(int vp)
		{
			_opponentVP = vp;
		}

		public static void SetPlayerPVP_VPReward(long vp)
		{
			_playerPVP_VPReward = vp;
		}

		public static void SetPlayerPVPReward(RewardData reward)
		{
			_playerPVPReward = reward;
		}
	}
}
