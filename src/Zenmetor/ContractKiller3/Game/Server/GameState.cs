using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's state, kept by the client and the server alike and saved as JSON; version
	/// names the format it was saved in.
	/// </summary>
	public class GameState
	{
		public string version;
		public PlayerData PlayerData = new PlayerData();

		/// <summary>
		/// The player's balance of each currency, by currency id.
		/// </summary>
		public Dictionary<string, long> currencies = new Dictionary<string, long>();
		public InventoryData Inventory = new InventoryData();
		public TutorialData TutorialData = new TutorialData();
		public List<WatchdogItem> WatchdogItems = new List<WatchdogItem>();

		/// <summary>
		/// The level of each trap the player owns, by trap id.
		/// </summary>
		public Dictionary<string, int> trapLevels = new Dictionary<string, int>();
		public string ActiveMissionID;

		/// <summary>
		/// The event points, won in duels.
		/// </summary>
		public int AP;
		public long pvpWinPoints;
		public List<SubscriptionState> subscriptions = new List<SubscriptionState>();
		public DuelData ActiveDuelData = new DuelData();
		public BragData bragData;
		public int bracketEventPoints;
		public int consecutiveWinsRegularPVP;
		public bool RatedOrDenied;
		public EliteModeTutorialState eliteModeTutorialState;

		/// <summary>
		/// The missions whose reward a watched video doubles, until it is given.
		/// </summary>
		public List<string> doubleRewardCVAMissions = new List<string>();

		/// <summary>
		/// Whether the player has once viewed the full-energy video offer.
		/// </summary>
		public bool isFullEngergyCVAViewed;
		public string LastPlayedMissionID;
		public DateTime lastRequestTime;

		/// <summary>
		/// The experience of the player's personal contribution.
		/// </summary>
		public long contribExp;
	}
}
