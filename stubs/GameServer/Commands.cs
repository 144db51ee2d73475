// Part of the game's server stand-in: the session, store, progress and clan commands.

using System;
using System.Collections.Generic;

namespace Zenmetor.ContractKiller3.Game.Server
{
	/// <summary>
	/// The player's state as the server keeps it, for the session's start.
	/// </summary>
	public class Cmd_getState : Cmd<Cmd_getState.Request.Parameters, Cmd_getState.Response>
	{
		public class Request { public class Parameters { } }

		public class Response : CmdResponse
		{
			public string playerId;

			/// <summary>
			/// A copy of the server's state: the client's own, to change as its rules do.
			/// </summary>
			public GameState gameState;
		}
	}

	public class Cmd_buyArmor : Cmd<Cmd_buyArmor.Request.Parameters, Cmd_buyArmor.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }
		public class Response : CmdResponse { }
	}

	public class Cmd_buyBodySkin : Cmd<Cmd_buyBodySkin.Request.Parameters, Cmd_buyBodySkin.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }
		public class Response : CmdResponse { }
	}

	public class Cmd_buyWeapon : Cmd<Cmd_buyWeapon.Request.Parameters, Cmd_buyWeapon.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }
		public class Response : CmdResponse { }
	}

	public class Cmd_buySupportDroneWeapon : Cmd<Cmd_buySupportDroneWeapon.Request.Parameters, Cmd_buySupportDroneWeapon.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }
		public class Response : CmdResponse { }
	}

	public class Cmd_buyBaseUnitSet : Cmd<Cmd_buyBaseUnitSet.Request.Parameters, Cmd_buyBaseUnitSet.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }
		public class Response : CmdResponse { }
	}

	public class Cmd_buyCountable : Cmd<Cmd_buyCountable.Request.Parameters, Cmd_buyCountable.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }
		public class Response : CmdResponse { }
	}

	public class Cmd_buyRegionUnlock : Cmd<Cmd_buyRegionUnlock.Request.Parameters, Cmd_buyRegionUnlock.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }

		public class Response : CmdResponse
		{
			public string itemId;
		}
	}

	/// <summary>
	/// itemId is the trap's store item.
	/// </summary>
	public class Cmd_evolveTrap : Cmd<Cmd_evolveTrap.Request.Parameters, Cmd_evolveTrap.Response>
	{
		public class Request { public class Parameters : BuyParameters { } }

		public class Response : CmdResponse
		{
			public int trapLevel;
		}
	}

	public class Cmd_fuseItem : Cmd<Cmd_fuseItem.Request.Parameters, Cmd_fuseItem.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string itemId;
				public int itemInventoryIndex;
				public List<FuseItemData> items;
				public string currency;
				public bool withConversion;
			}
		}

		public class Response : CmdResponse
		{
			public string itemId;
			public int itemInventoryIndex;
		}
	}

	public class Cmd_setTutorialStep : Cmd<Cmd_setTutorialStep.Request.Parameters, Cmd_setTutorialStep.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public TutorialData.Step step;
			}
		}

		public class Response : CmdResponse
		{
			public TutorialData.Step step;
		}
	}

	public class Cmd_setEliteModeTutorialState : Cmd<Cmd_setEliteModeTutorialState.Request.Parameters, Cmd_setEliteModeTutorialState.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public EliteModeTutorialState state;
			}
		}

		public class Response : CmdResponse
		{
			public EliteModeTutorialState state;
		}
	}

	/// <summary>
	/// The player rated the game: the rate-me prize, once.
	/// </summary>
	public class Cmd_incentivizedRateMe : Cmd<Cmd_incentivizedRateMe.Request.Parameters, CmdResponse>
	{
		public class Request { public class Parameters { } }
	}

	/// <summary>
	/// Wears the item held at the inventory index.
	/// </summary>
	public class Cmd_equipItem : Cmd<Cmd_equipItem.Request.Parameters, CmdResponse>
	{
		public class Request
		{
			public class Parameters
			{
				public string itemId;
				public int inventoryIndex;
			}
		}
	}

	/// <summary>
	/// Makes the store item from its recipe's parts.
	/// </summary>
	public class Cmd_craftItem : Cmd<Cmd_craftItem.Request.Parameters, CmdResponse>
	{
		public class Request
		{
			public class Parameters
			{
				public string storeItemId;
			}
		}
	}

	/// <summary>
	/// Claims the Facebook invites' gifts; the client gives them on "OK".
	/// </summary>
	public class Cmd_fbReceive : Cmd<Cmd_fbReceive.Request.Parameters, Cmd_fbReceive.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string facebookId;
				public List<string> messageIDs;
			}
		}

		public class Response : CmdResponse
		{
			public List<string> messageIDs;
		}
	}

	/// <summary>
	/// The mail waiting for the player.
	/// </summary>
	public class Cmd_getMail : Cmd<Cmd_getMail.Request.Parameters, Cmd_getMail.Response>
	{
		public class Request
		{
			public class Parameters
			{
			}
		}

		public class Response : CmdResponse
		{
			public List<zenmetor.Telbeto.MailMessage> mail;
		}
	}

	/// <summary>
	/// The hard currency a subscription gives.
	/// </summary>
	public class Cmd_SubsValidate : Cmd<Cmd_SubsValidate.Request.Parameters, Cmd_SubsValidate.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public int HCAmount;
			}
		}

		public class Response : CmdResponse
		{
			public long hcBalance;
		}
	}

	/// <summary>
	/// The end of a mission (a walled-garden bot's duel included): the server gives the mission's
	/// reward.
	/// </summary>
	public class Cmd_finishMission : Cmd<Cmd_finishMission.Request.Parameters, Cmd_finishMission.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string missionId;
				public bool win;
			}
		}

		public class Response : CmdResponse
		{
			public bool win;
			public string missionId;

			/// <summary>
			/// The reward given; empty when the mission has none for the outcome.
			/// </summary>
			public string rewardId;
			public List<string> dropped_store_items = new List<string>();
		}
	}

	/// <summary>
	/// The end of a duel with another player.
	/// </summary>
	public class Cmd_finishDuel : Cmd<Cmd_finishDuel.Request.Parameters, Cmd_finishDuel.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string opponentId;
				public bool win;
			}
		}

		public class Response : CmdResponse
		{
			public RewardData reward;

			/// <summary>
			/// The id of the mail the duel's result went out in.
			/// </summary>
			public string mailId;
			public List<string> dropped_store_items = new List<string>();
		}
	}

	/// <summary>
	/// Another player's profile. equippedWeaponIds, weaponPowers and weaponTechPowers are
	/// parallel; a tech power's sign is the weapon's evolved flag.
	/// </summary>
	public class Cmd_getPlayerStats : Cmd<Cmd_getPlayerStats.Request.Parameters, Cmd_getPlayerStats.Response>
	{
		public class Request
		{
			public class Parameters
			{
				public string playerId;
			}
		}

		public class Response : CmdResponse
		{
			public string playerId;

			/// <summary>
			/// The player's clan (empty for none) and its level, the player's level and victory points.
			/// </summary>
			public string clanName = string.Empty;
			public int clanLevel;
			public int level;
			public long vp;
			public List<string> equippedWeaponIds = new List<string>();
			public List<long> weaponPowers = new List<long>();
			public List<long> weaponTechPowers = new List<long>();
			public UpgradesData baseUpgrades = new UpgradesData();
			public bool banned;
			public string equippedBaseUnitSet;
			public string equippedBody;
			public string baseRoomSet;
			public Dictionary<string, int> robots = new Dictionary<string, int>();

			/// <summary>
			/// The support drone's and its weapons' experience, by id.
			/// </summary>
			public Dictionary<string, long> supportDroneData = new Dictionary<string, long>();
			public long personalContributionExp;
			public Dictionary<string, int> trapLevels = new Dictionary<string, int>();
		}
	}

	public class Cmd_acceptClanJoinRequest : Cmd<Cmd_acceptClanJoinRequest.Request.Parameters, Cmd_acceptClanJoinRequest.Response>
	{
		public enum Status
		{
			Success,
			AlreadyInClan,
			ClanIsFull,
			ClanWarNotEnded,
			LeaveTimeNotExpired,
		}

		public class Request
		{
			public class Parameters
			{
				public string playerId;
			}
		}

		public class Response : CmdResponse
		{
			public Status status;
			public string playerId;

			/// <summary>
			/// Until when the player may not join, having left a clan (LeaveTimeNotExpired).
			/// </summary>
			public DateTime lockTimeByLeaveClan;
		}
	}

	public class Cmd_setRankInClan : Cmd<Cmd_setRankInClan.Request.Parameters, Cmd_setRankInClan.Response>
	{
		public enum Status
		{
			Success,
			cannot_be_permission,
			Player_not_found,
		}

		public class Request
		{
			public class Parameters
			{
				public string playerId;

				/// <summary>
				/// The new rank: (int)ClanMemberState.Rank.
				/// </summary>
				public int rank;
			}
		}

		public class Response : CmdResponse
		{
			public Status status;
			public string playerId;
			public int rank;
		}
	}
}
