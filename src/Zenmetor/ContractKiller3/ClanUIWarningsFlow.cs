using System;
using Zenmetor.Localization;

namespace Zenmetor.ContractKiller3
{
	/// <summary>
	/// The clan screens' questions and warnings, each a standard dialog whose text is the string
	/// "LID_CLAN_" and the type's name.
	/// </summary>
	public static class ClanUIWarningsFlow
	{
		public enum NOTIFICATION_TYPES
		{
			YOU_REALY_WANT_PROMOTE_MEMBER_WITH_NICK,
			YOU_REALY_WANT_PROMOTE_OFFICER_WITH_NICK,
			YOU_REALY_WANT_DEMOTE_OFFICER_WITH_NICK,
			YOU_REALY_WANT_KICK_PLAYER_WITH_NICK,
		}

		public enum WARNING_TYPES
		{
			CLANWAR_NOT_ENDED,
			CANT_KICK_INVALID_ACCESS_LEVEL,
			LEADER_CANT_BE_KICKED,
			YOU_HAVE_NO_CLAN_ALREADY,
			CANT_ACCEPT_MEMBER_REQUEST_ALREADY_IN_CLAN,
			CANT_ACCEPT_MEMBER_REQUEST_CLAN_FILLED,
			CANT_PLAYER_JOIN_BY_CLAN_LEAVE_TIME,
			CANT_DECLINE_MEMBER_REQUEST,
			YOU_CANT_SEND_INVITE_TO_THIS_PLAYER,
			PLAYER_ALREADY_NOT_IN_CLAN,
		}

		private const string TITLE_LID = "LID_CLAN";

		/// <summary>
		/// A yes/no question naming the player.
		/// </summary>
		public static StandardDialog ShowNotificationDialog(NOTIFICATION_TYPES type, string nickName, Action onYes, Action onNo)
		{
			return StandardDialog.CreateYesNo(Strings.GetString(TITLE_LID), Strings.GetStringFormat("LID_CLAN_" + type, nickName), onYes, onNo);
		}

		public static StandardDialog ShowWarningDialog(WARNING_TYPES type, params object[] args)
		{
			return StandardDialog.CreateOK(Strings.GetString(TITLE_LID), Strings.GetStringFormat("LID_CLAN_" + type, args), null);
		}
	}
}
